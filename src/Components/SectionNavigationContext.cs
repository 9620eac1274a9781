/*
 * Tracks which loan application section the user is on and keeps it in step with the URL fragment,
 * such as "#income". The constructor builds an ordered list of sections from the non-null section
 * configurations, using either the pre-qualification list or the full list. It then listens to
 * LocationChanged, and either moves to the first section or reads the section from the fragment
 * already in the URL. The move methods navigate to a new fragment, and every assignment from a
 * fragment raises CurrentSectionChanged with the new and previous sections.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using System.Linq;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application.V2;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components;

/// <summary>
/// Owners must call Dispose to detach the LocationChanged handler from the NavigationManager.
/// </summary>
public class SectionNavigationContext : IDisposable
{
    private readonly NavigationManager navigationManager;
    private readonly Model.LoanApplication application;
    private readonly Model.Application.ApplicationModelV2 applicationV2;

    /// <summary>
    /// The order follows the yield order of the builders; first/last checks, indexes and
    /// next/previous moves all rely on it.
    /// </summary>
    private ApplicationSectionType[] availableSectionTypes;
    private ApplicationSectionType currentSectionType;
    private ApplicationStartSection startSection;
    public event EventHandler<SectionNavigationChangedEventArgs> CurrentSectionChanged;

    public SectionNavigationContext(
        NavigationManager navigationManager,
        Model.LoanApplication application,
        ApplicationStartSection startSection)
    {
        this.navigationManager = navigationManager ?? throw new ArgumentNullException(nameof(navigationManager));
        this.application = application ?? throw new ArgumentNullException(nameof(application));

        this.applicationV2 = new Model.Application.ApplicationModelV2();
        this.startSection = startSection;

        // This must run before the lists are built, because both builders read
        // FullApplicationSectionsAvailable to decide whether LoanApplicationLink is included. The
        // return value is not used.
        DeteremineFullApplicationSectionsAvailable();

        if(this.startSection == ApplicationStartSection.PreQualification) {
            this.availableSectionTypes = DeterminePreQualSection().ToArray();
        }
        else {
            this.availableSectionTypes = DeteremineAvailableSections().ToArray();
        }

        this.navigationManager.LocationChanged += OnLocationChanged;

        Uri currentUri = this.navigationManager.ToAbsoluteUri(this.navigationManager.Uri);

        if(string.IsNullOrEmpty(currentUri.Fragment)) {
            // With no fragment, the user is sent to the first available section; First() throws if
            // no section is available.
            MoveTo(availableSectionTypes.First());
        }
        else {
            // A fragment already in the URL wins even if it names a section outside the available
            // list; a name that matches no section throws.
            AssignSectionFromFragment(currentUri.Fragment);
        }
    }

    public Model.LoanApplication Application => this.application;
    public Model.Application.ApplicationModelV2 ApplicationV2 => this.applicationV2;
    public ApplicationSectionType CurrentSection => this.currentSectionType;

    public ApplicationSectionType[] AvailableSectionTypes => this.availableSectionTypes;

    /// <summary>
    /// Both properties throw on an empty section list, because First() and Last() need at least one
    /// element.
    /// </summary>
    public bool IsOnFirstSection => this.availableSectionTypes.First() == this.currentSectionType;

    public bool IsOnLastSection => this.availableSectionTypes.Last() == this.currentSectionType;

    public bool FullApplicationSectionsAvailable { get; set; }

    public bool IsAvailable(ApplicationSectionType sectionType)
    {
        return AvailableSectionTypes.Contains(sectionType);
    }

    public string GetSectionIndex(ApplicationSectionType sectionType)
    {
        // For example, with General, Address and Income available, Address gives index 1 and
        // returns "2".
        var index = Array.IndexOf(this.availableSectionTypes, sectionType);

        if(index == -1) { return string.Empty; }

        return (index + 1).ToString();
    }

    /// <summary>
    /// Does nothing when the start section is unchanged. Otherwise it rebuilds the list, selects
    /// its first entry and raises the event directly, without changing the URL.
    /// </summary>
    public void UpdateStartSection(ApplicationStartSection startSection)
    {
        if(startSection == this.startSection) { return; }

        this.startSection = startSection;

        if(this.startSection == ApplicationStartSection.PreQualification) {
            this.availableSectionTypes = DeterminePreQualSection().ToArray();
        }
        else {
            this.availableSectionTypes = DeteremineAvailableSections().ToArray();
        }

        // Indexing throws when the rebuilt list is empty.
        var newSelection = AvailableSectionTypes[0];

        var previousSection = this.currentSectionType;

        this.currentSectionType = newSelection;

        CurrentSectionChanged?.Invoke(this, new SectionNavigationChangedEventArgs(newSelection, previousSection));
    }

    public void MovePrevious()
    {
        var currentIndex = Array.IndexOf(this.availableSectionTypes, this.currentSectionType);

        // Nothing happens on the first section, or when the current section is not in the list,
        // since IndexOf then returns -1.
        if(currentIndex > 0) {
            var previousSection = this.availableSectionTypes[currentIndex - 1];
            MoveTo(previousSection);
        }
    }

    public void MoveNext()
    {
        var currentIndex = Array.IndexOf(this.availableSectionTypes, this.currentSectionType);

        // When the current section is not in the list, IndexOf returns -1. This passes the check
        // and moves to index 0; for example, with three sections, -1 < 2 leads to the first one.
        if(currentIndex < this.availableSectionTypes.Length - 1) {
            var nextSection = this.availableSectionTypes[currentIndex + 1];
            MoveTo(nextSection);
        }
    }

    public void MoveTo(ApplicationSectionType sectionType)
    {
        var newUri = GetUriForSection(sectionType);
        // Navigation keeps the page, adds a history entry and only changes the fragment.
        this.navigationManager.NavigateTo(newUri.AbsoluteUri, forceLoad: false, replace: false);
        // The section is set from the built fragment at once rather than left to
        // OnLocationChanged.
        AssignSectionFromFragment(newUri.Fragment);
    }

    public Uri GetCurrentUri()
    {
        var sectionUri = new UriBuilder(this.navigationManager.Uri);
        sectionUri.Fragment = GetFragmentForSectionType(this.currentSectionType);
        return sectionUri.Uri;
    }

    /// <summary>
    /// Keeps the rest of the current URI and swaps only the fragment.
    /// </summary>
    public Uri GetUriForSection(ApplicationSectionType secionType)
    {
        var sectionUri = new UriBuilder(this.navigationManager.Uri);
        sectionUri.Fragment = GetFragmentForSectionType(secionType);
        return sectionUri.Uri;
    }

    public void Dispose()
    {
        this.navigationManager.LocationChanged -= OnLocationChanged;
    }

    /// <summary>
    /// The pre-qualification flow shows PreQualification first, then LoanApplicationLink only when
    /// no full-application section is configured.
    /// </summary>
    private IEnumerable<ApplicationSectionType> DeterminePreQualSection()
    {
        if(application.PreQualificationSection.Configuration != null) {
            yield return ApplicationSectionType.PreQualification;
        }

        if(application.LoanApplicationLinkSection.Configuration != null && !FullApplicationSectionsAvailable) {
            yield return ApplicationSectionType.LoanApplicationLink;
        }
    }

    /// <summary>
    /// Yields sections in a fixed order, each one only when its configuration is non-null.
    /// LoanApplicationLink appears here only when full sections exist, and consents depend on
    /// IsConsentSectionVisible instead of a configuration.
    /// </summary>
    private IEnumerable<ApplicationSectionType> DeteremineAvailableSections()
    {
        if(application.GeneralSection.Configuration != null) {
            yield return ApplicationSectionType.General;
        }

        if(application.AddressSection.Configuration != null) {
            yield return ApplicationSectionType.Address;
        }

        if(application.IncomeSection.Configuration != null) {
            yield return ApplicationSectionType.Income;
        }

        if(application.BankSection.Configuration != null) {
            yield return ApplicationSectionType.Bank;
        }

        if(application.IdentificationSection.Configuration != null) {
            yield return ApplicationSectionType.Identification;
        }

        if(application.SupplementalSection.Configuration != null) {
            yield return ApplicationSectionType.Supplemental;
        }

        if(application.LoanRequestSection.Configuration != null) {
            yield return ApplicationSectionType.LoanRequest;
        }

        if(application.PersonalPropertySection.Configuration != null) {
            yield return ApplicationSectionType.PersonalPropertyInformation;
        }

        if(application.VehiclePropertySection.Configuration != null) {
            yield return ApplicationSectionType.VehiclePropertyInformation;
        }

        if(application.LoanApplicationLinkSection.Configuration != null && FullApplicationSectionsAvailable) {
            yield return ApplicationSectionType.LoanApplicationLink;
        }

        if(application.StoreSelectionSection.Configuration != null) {
            yield return ApplicationSectionType.SelectStoreLocation;
        }

        if(application.IsConsentSectionVisible) {
            yield return ApplicationSectionType.ConsentsDisclosures;
        }
    }

    /// <summary>
    /// True when any listed section is configured. PersonalProperty, PreQualification and
    /// LoanApplicationLink are not part of this check.
    /// </summary>
    private bool DeteremineFullApplicationSectionsAvailable()
    {
        FullApplicationSectionsAvailable = false;
        if(application.GeneralSection.Configuration != null || application.AddressSection.Configuration != null ||
            application.IncomeSection.Configuration != null || application.BankSection.Configuration != null ||
            application.IdentificationSection.Configuration != null || application.SupplementalSection.Configuration != null ||
            application.LoanRequestSection.Configuration != null || application.StoreSelectionSection.Configuration != null ||
             application.IsConsentSectionVisible || application.VehiclePropertySection.Configuration != null
            )
        {
            FullApplicationSectionsAvailable = true;
            return FullApplicationSectionsAvailable;
        }
        return FullApplicationSectionsAvailable;
    }

    private string GetFragmentForSectionType(ApplicationSectionType sectionType)
    {
        // For example, Income becomes "#income".
        var fragment = Enum.GetName(sectionType);
        return "#" + fragment.ToLower();
    }

    private ApplicationSectionType GetSectionForFragment(string fragment)
    {
        // Drops the leading "#" and parses without regard to case, so "#Income" and "#income" both
        // map to Income.
        if(!Enum.TryParse(fragment.Substring(1), true, out ApplicationSectionType section)) {
            throw new Exception($"Could not map path fragment {fragment} to an application section");
        }
        return section;
    }

    /// <summary>
    /// Runs on every location change, including those started by MoveTo, so the section can be
    /// reassigned from the same fragment.
    /// </summary>
    private void OnLocationChanged(object? sender, LocationChangedEventArgs args)
    {
        Uri currentUri = navigationManager.ToAbsoluteUri(args.Location);
        AssignSectionFromFragment(currentUri.Fragment);
    }

    private void AssignSectionFromFragment(string fragment)
    {
        // A URL without a fragment leaves the current section unchanged and raises no event.
        if(string.IsNullOrEmpty(fragment)) { return; }

        var newSection = GetSectionForFragment(fragment);
        var previousSection = this.currentSectionType;
        this.currentSectionType = newSection;

        CurrentSectionChanged?.Invoke(this, new SectionNavigationChangedEventArgs(newSection, previousSection));
    }
}
