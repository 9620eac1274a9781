/*
 * Backs a loan application section in which the applicant lists vehicles, chooses which one
 * secures the loan, and edits each vehicle's details and photos. On start and on each entry into
 * the section, GetAdditionalVehicleInformation loads the customer's saved vehicles and the
 * section's rule values side by side, merging saved vehicles into
 * Application.VehiclePropertySectionData. Leaving the VIN field runs a BlackBook lookup that fills
 * make, model, year and an estimated value, adjusted by mileage in GetUpdatedBBValueByMileage.
 * Saving validates the form and photos, writes the vehicle into both the local list and the
 * application, saves it through CustomerService, and then uploads or deactivates photos against
 * the returned vehicle id. The field data is the form's working object, vehicles is the displayed
 * list, and tempVIN records the VIN last handled so a lookup is not repeated.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using Flurl.Util;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;
using Telerik.Blazor.Components;
using Zenlaria.Lms.Api.Enumeration.Rules;
using Zenlaria.Lms.App.LoanApplication.UI.Components.ImageViewerComponent;
using Zenlaria.Lms.App.LoanApplication.UI.Components.Input;
using Zenlaria.Lms.App.LoanApplication.UI.Core;
using Zenlaria.Lms.App.LoanApplication.UI.Core.Validation;
using Zenlaria.Lms.App.LoanApplication.UI.Model;
using Zenlaria.Lms.App.LoanApplication.UI.Model.Application;
using Zenlaria.Lms.App.LoanApplication.UI.Providers;
using Zenlaria.Lms.App.LoanApplication.UI.Resources;
using Zenlaria.Shared.Api.Models.BlackBook;
using Zenlaria.Shared.Api.Models.Customer;
using Zenlaria.Shared.Api.Models.Document;
using Zenlaria.Shared.Api.Models.System;
using FieldIdentifier = Microsoft.AspNetCore.Components.Forms.FieldIdentifier;

namespace Zenlaria.Lms.App.LoanApplication.UI.Components.ApplicationSection.VehiclePropertySection;

public partial class VehiclePropertySection
{
    /// <summary>
    /// Vehicle VIN length
    /// </summary>
    private const int ValidVinLength = 17;

    /// <summary>
    /// Form component whose Validate returns both validity and the edited object, and whose
    /// ValidationContext re-checks single fields after code changes their values.
    /// </summary>
    private SectionEditForm<VehiclePropertySectionData, VehiclePropertySectionConfiguration> sectionEditForm;

    /// <summary>
    /// Displayed vehicle list. GetCustomerVehicles rebuilds it from the application's list, and
    /// OnUpdateVehicleClick copies it back with ToList, so both lists hold the same vehicle
    /// objects.
    /// </summary>
    private ObservableCollection<VehiclePropertySectionData> vehicles = new ObservableCollection<VehiclePropertySectionData>();

    /// <summary>
    /// Photo viewer for the vehicle in the form. OnFilesUploaded adds to it, OnEditVehicleClick
    /// clears and refills it, and OnUpdateVehicleClick reads it to decide what to upload or
    /// deactivate.
    /// </summary>
    private ImageViewer imageViewer;

    private VehiclePropertySectionConfiguration configuration;

    /// <summary>
    /// Object bound to the add/edit form. AddNewVehicleClick sets it to a new vehicle with a fresh
    /// TempId, and OnEditVehicleClick sets it to the Clone of the listed vehicle.
    /// </summary>
    private VehiclePropertySectionData data = new VehiclePropertySectionData();

    private bool isBusy = false;

    private bool isFormVisible = false; // Adding/Updating vehicle form

    /// <summary>
    /// GetCustomerVehicles also sets this to true when any loaded vehicle is already marked as
    /// securing the loan.
    /// </summary>
    private bool showVehicleProperties = false; // Secure loan with vehicle - radio buttons

    /// <summary>
    /// Read once when the component is created, from the current thread's culture, and used for the
    /// date under each photo.
    /// </summary>
    private string shortDateFormatString = System.Threading.Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;

    private bool showEditVehicleSubmitButton = true;

    /// <summary>
    /// Mirrors the mileage-exempt checkbox. ChangeShowMileage toggles it, and OnEditVehicleClick
    /// sets it only when the vehicle's Exempt is true.
    /// </summary>
    private bool isChecked = false;

    /// <summary>
    /// Null means the rules have not been loaded yet. Once GetRules assigns it, later calls to
    /// GetRules return early, so the rules load once per component instance.
    /// </summary>
    private bool? isEnabledBlackbookVinLookup;

    /// <summary>
    /// Set from the manual-entry rule in GetRules, and false when that rule has no value.
    /// </summary>
    private bool isEnableManulEntryForVin;

    /// <summary>
    /// Set to true after a successful load, so re-entering the section does not merge the
    /// customer's vehicles a second time.
    /// </summary>
    private bool? hasCustomerVehicles;

    private bool isImageUploadRequired;

    private bool isImageUploadVisible;

    /// <summary>
    /// These three flags become true when a lookup leaves make, model or year empty, or when no
    /// lookup result is available.
    /// </summary>
    private bool makeNeedsEdit;

    private bool modelNeedsEdit;

    private bool yearNeedsEdit;

    private bool vinNotFound;

    /// <summary>
    /// Holds the mileage while the exempt box is checked, so unchecking it restores the earlier
    /// value.
    /// </summary>
    private uint? oldMileageValue = 0;

    private string saveButtonTitle;

    private string message;

    private string messageClass;

    private string photoUploadMessage;

    private string photoUploadMessageClass;

    /// <summary>
    /// VIN that OnVinBlurAsync or OnEditVehicleClick last handled. A blur with an unchanged VIN
    /// does nothing. Cancelling or an error sets it to null, so the next blur looks up again.
    /// </summary>
    private string tempVIN;

    /// <summary>
    /// Byte limits of 1024 and 4194304 (4 × 1024 × 1024).
    /// </summary>
    private int minFileSize = 1024;

    private int maxFileSize = 4194304;

    /// <summary>
    /// OnFilesUploaded compares these with the lower-cased file extension, so entries must be lower
    /// case with a leading dot. Files with any other extension are skipped without a message.
    /// </summary>
    private List<string> allowedExtensions = new List<string> { ".jpg", ".jpeg", ".png", ".tiff" };

    /// <summary>
    /// Cached store id, where 0 means not yet resolved. GetStoreId fills it.
    /// </summary>
    private uint storeId;

    /// <summary>
    /// Names the lookup field used for passenger vehicles; blackBookResponseValueCommercial covers
    /// every other type. GetRules falls back to "whole_rough" when a rule gives no value.
    /// </summary>
    private string blackBookResponseValue = string.Empty;

    private string blackBookResponseValueCommercial = string.Empty;

    /// <summary>
    /// Mileage bands and lookup result from the last successful lookup. They are kept so
    /// OnUpdateVehicleClick can recompute the estimate when mileage is changed after the lookup.
    /// </summary>
    private List<VehicleMileage> mileages;

    private BlackBookAggregateResult vehicleValueResponseModel;

    /// <summary>
    /// Loan application being edited. This component changes its VehiclePropertySectionData list
    /// and its section configuration's SecureLoanValue.
    /// </summary>
    [Parameter]
    public Model.LoanApplication Application { get; set; }

    /// <summary>
    /// Supplies the last-section flag and this section's index when template scripts run after an
    /// application update.
    /// </summary>
    [CascadingParameter]
    private SectionNavigationContext NavigationContext { get; set; }

    /// <summary>
    /// DI
    /// </summary>
    [Inject]
    private CustomerService CustomerService { get; set; }

    /// <summary>
    /// DI
    /// </summary>
    [Inject]
    private TemplateScriptsHelper TemplateScriptsHelper { get; set; }

    /// <summary>
    /// DI
    /// </summary>
    [Inject]
    private IStringLocalizer<VehiclePropertySectionStrings> VehiclePropertyStrings { get; set; }

    /// <summary>
    /// DI
    /// </summary>
    [Inject]
    private SessionContext SessionContext { get; set; }

    /// <summary>
    /// DI
    /// </summary>
    [Inject]
    private SystemProvider SystemProvider { get; set; }

    /// <summary>
    /// DI
    /// </summary>
    [Inject]
    private DocumentService DocumentService { get; set; }

    /// <summary>
    /// DI
    /// </summary>
    [Inject]
    private LoanApplicationProvider LoanApplicationProvider { get; set; }

    /// <summary>
    /// Makes sure the application's vehicle list exists, reads the photo settings, and then loads
    /// saved vehicles and rules.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // GetCustomerVehicles adds to this list and the secure-loan radio handler calls ForEach on
        // it, so it must not be null.
        this.Application.VehiclePropertySectionData = this.Application.VehiclePropertySectionData ?? new List<VehiclePropertySectionData>();
        this.configuration = this.Application.VehiclePropertySection.Configuration;
        // If Configuration or ImageUpload is null, both photo flags stay false and the photo
        // checks in save and edit are skipped.
        this.isImageUploadRequired = this.configuration?.ImageUpload?.IsRequired ?? false;
        this.isImageUploadVisible = this.configuration?.ImageUpload?.IsVisible ?? false;
        this.saveButtonTitle = this.VehiclePropertyStrings["AddThisVehicle"];
        await this.GetAdditionalVehicleInformation();
    }

    /// <summary>
    /// Looks to see if the specified object has at least one property that contains a string value that is not null or empty.
    /// </summary>
    /// <param name="obj">The object to check.</param>
    /// <returns></returns>
    private static bool AnyStringPropertyNotNullOrEmpty(object obj)
    {
        // Uses reflection over the object's public properties and ignores any that are not
        // strings. For example, a vehicle with only Mileage and AmountOwed filled and every string
        // empty returns false.
        foreach (PropertyInfo prop in obj.GetType().GetProperties())
        {
            if (prop.PropertyType == typeof(string) && !string.IsNullOrEmpty((string)prop.GetValue(obj)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps only files with allowed extensions, reads each stream fully into memory, and adds all
    /// resulting images to the viewer in one batch.
    /// </summary>
    private async Task OnFilesUploaded(FileSelectEventArgs e)
    {
        List<ImageViewerImage> imageViewerImages = new List<ImageViewerImage>();

        foreach (FileSelectFileInfo file in e.Files)
        {
            // Lower-casing lets ".JPG" match ".jpg".
            if (this.allowedExtensions.Contains(file.Extension.ToLower()))
            {
                string displayFilename = this.GetImageDisplayName(file.Name);

                byte[] fileBytes = await ImageViewerImage.StreamToByteArrayAsync(file.Stream);

                // ReferenceId stays null so OnUpdateVehicleClick treats this image as new and
                // posts it on save. The footer shows today's date in the captured short date
                // format.
                ImageViewerImage img = new ImageViewerImage
                {
                    CanDelete = true,
                    FileName = file.Name,
                    FileUrl = null,
                    FooterText = DateTime.Now.ToString(this.shortDateFormatString),
                    HeaderText = displayFilename,
                    ImageData = fileBytes,
                    IsDeleted = false,
                    ReferenceId = null,
                    ToolTip = file.Name,
                };
                imageViewerImages.Add(img);
            }
        }

        await this.imageViewer.AddImagesAsync(imageViewerImages);
    }
    /// <summary>
    /// Reloads vehicles and rules whenever the user moves into this section. The guards inside both
    /// loaders make repeat calls return early once loading has succeeded.
    /// </summary>
    private async Task OnEnterSection(ApplicationSectionType applicationSectionType)
    {
        if (applicationSectionType == ApplicationSectionType.VehiclePropertyInformation)
        {
            await this.GetAdditionalVehicleInformation();
        }
    }

    /// <summary>
    /// Steps in order: refresh the estimate, validate the form, check photos, stop if anything is
    /// invalid or the form is blank, insert or replace the vehicle, save it to the server, then
    /// sync photos using the saved vehicle's id. Any early return leaves the form open so messages
    /// stay visible.
    /// </summary>
    private async Task OnUpdateVehicleClick()
    {
        List<ImageViewerImage> imageViewerImages = new List<ImageViewerImage>();
        this.photoUploadMessage = null;
        this.message = null;

        // The mileage may have changed since the lookup. The stored result and bands are reused,
        // and this happens only when mileage is above 0 and a lookup has succeeded.
        if (this.data.Mileage != null && this.data.Mileage > 0 && this.vehicleValueResponseModel != null)
        {
            string estmatedValue = this.GetEstimatedValue(this.vehicleValueResponseModel, this.mileages);
            if (!string.IsNullOrEmpty(estmatedValue))
            {
                this.data.EstimatedValue = estmatedValue;
            }
        }

        (bool validationResult, object sectionData) = await this.sectionEditForm.Validate();

        // Initially set to true so we don't force the user to upload photos if not found in the uploads list.
        bool isImageUploadValid = true;

        // If the images section is visible, we need to check if required and should check for a photo so that
        // the user is unable to save a vehicle that contains no photos.
        if (this.isImageUploadVisible)
        {
            // Images are read only when the photo area is visible. Otherwise the list stays empty
            // and all photo work below is skipped.
            imageViewerImages = this.imageViewer.GetImages();

            if (this.isImageUploadRequired)
            {
                // Images marked deleted do not count. A vehicle whose only photo was removed fails
                // this check.
                if (imageViewerImages == null || !imageViewerImages.Any(x => !x.IsDeleted))
                {
                    this.photoUploadMessage = this.VehiclePropertyStrings["VehiclePropertyPhotoOfVehicleIsRequired"];
                    this.photoUploadMessageClass = "text-danger";
                    isImageUploadValid = false;
                }
            }
        }

        if (!validationResult || !isImageUploadValid)
        {
            return;
        }

        VehiclePropertySectionData vehicle = sectionData as VehiclePropertySectionData;

        // A form with every string field empty saves nothing and returns without a message.
        if (!AnyStringPropertyNotNullOrEmpty(vehicle))
        {
            return;
        }

        // Dont send null values.
        vehicle.NoLongerOwnThisVehicle ??= false;
        vehicle.SecureLoanWithVehicle ??= false;

        // A matching TempId means an edit, which replaces the vehicle at the same position. A new
        // TempId from AddNewVehicleClick appends it.
        VehiclePropertySectionData existingVehicle = this.vehicles.FirstOrDefault(x => x.TempId == vehicle.TempId);
        if (existingVehicle != null)
        {
            int indexOfExistingVehicle = this.vehicles.IndexOf(existingVehicle);
            this.vehicles[indexOfExistingVehicle] = vehicle;
        }
        else
        {
            this.vehicles.Add(vehicle);
        }

        // The application receives a new list that holds the same vehicle objects.
        this.Application.VehiclePropertySectionData = this.vehicles.ToList();
        // Must run before the photo loops, because photos are posted against the id of the saved
        // vehicle.
        CustomerVehicle updatedVehicle = await this.UpdateVehicle(vehicle);

        if (imageViewerImages != null && imageViewerImages.Count > 0)
        {
            // Post new images that need uploading.
            foreach (ImageViewerImage imgToUpload in imageViewerImages.Where(x => !x.IsDeleted && string.IsNullOrWhiteSpace(x.ReferenceId)))
            {
                // The extension is taken from the file name and includes its leading dot.
                PostVehiclePhoto photo = new PostVehiclePhoto
                {
                    Extension = System.IO.Path.GetExtension(imgToUpload.FileName),
                    Id = string.Empty,
                    Name = imgToUpload.FileName,
                    Stream = imgToUpload.ImageData,
                };

                await this.DocumentService.PostVehiclePhoto(this.Application.ApplicationId, photo, updatedVehicle.Id);
            }

            // Delete/inactivate images that need removed.
            foreach (ImageViewerImage imgToUpload in imageViewerImages.Where(x => x.IsDeleted && !string.IsNullOrWhiteSpace(x.ReferenceId)))
            {
                // Only images with a numeric ReferenceId, the document id set by GetVehicleImages,
                // are deactivated. Any other reference is skipped.
                if (uint.TryParse(imgToUpload.ReferenceId, out uint docId))
                {
                    // Sets the photo's status to false rather than removing it.
                    await this.DocumentService.UpdateVehiclePhotoStatus(this.Application.ApplicationId, docId, false);
                }
            }

            // Update the image count now that the images have been saved.
            this.data.VehicleImageCount = imageViewerImages.Count(x => !x.IsDeleted);

            imageViewerImages.Clear();
        }

        // Reached only after a successful save, so the form closes only then.
        this.isFormVisible = false;
    }
    
    /// <summary>
    /// Saves a single vehicle by sending a one-item list and taking the first vehicle returned.
    /// CustomerVehicleId is filled only when it was still null, so a newly added vehicle gains the
    /// server id used later for photo lookups and for matching in GetCustomerVehicles.
    /// </summary>
    private async Task<CustomerVehicle> UpdateVehicle(VehiclePropertySectionData vehicle)
    {
        var storeId = await GetStoreId();
        var vehiclesToSave = new List<VehiclePropertySectionData>() { vehicle };
        var savedVehicle = (await this.CustomerService.SaveVehicles(this.Application.ApplicationId, vehiclesToSave, storeId)).FirstOrDefault();

        vehicle.CustomerVehicleId ??= savedVehicle?.Id;

        return savedVehicle;
    }

    /// <summary>
    /// Resolves the store in three steps: the cached field, then the store selection section, then
    /// a server call. For example, if the field is 0 and the section has 42, the method caches and
    /// returns 42, and later calls return it without reading the section.
    /// </summary>
    private async Task<uint> GetStoreId()
    {
        if (storeId > 0)
        {
            return storeId;
        }

        storeId = Application?.StoreSelectionSection?.Data?.LocationStoreId ?? 0;

        if (storeId > 0)
        {
            return storeId;
        }

        // If we did not get the value from the store selection section, we should check to see if the store is already in the app.
        // If not, we should resolve it based on the logged in user.
        ResolvedStoreResult resolvedStore = await this.LoanApplicationProvider.ResolveStore(this.Application.ApplicationId, storeId, CancellationToken.None);
        // Whatever the server returns is cached. If it is 0, the next call goes through all the
        // steps again.
        this.storeId = resolvedStore.ResolvedStoreLocation;

        return storeId;
    }

    /// <summary>
    /// Closes the form without changing vehicles or the application. Clearing tempVIN makes the
    /// next VIN blur look up again, even for the same VIN.
    /// </summary>
    private void OnUpdateVehicleCancelledClick()
    {
        this.message = null;
        this.isFormVisible = false;
        this.tempVIN = null; // Reset
    }

    /// <summary>
    /// Opens the form on the Clone of the listed vehicle, looks up the VIN when possible, and loads
    /// the vehicle's saved photos. OnSecureLoanWithVehicleClick can pass photos it has already
    /// fetched through viewerImages, so this method uses them instead of awaiting its own fetch.
    /// </summary>
    private async Task OnEditVehicleClick(VehiclePropertySectionData vehicleData, List<ImageViewerImage> viewerImages = null)
    {
        this.message = null;
        this.photoUploadMessage = null;
        // The submit button stays hidden while the lookup and photo load run, and is shown again
        // at the end.
        this.showEditVehicleSubmitButton = false;
        this.data = this.vehicles.FirstOrDefault(x => x.TempId == vehicleData.TempId).Clone();
        // A null VIN becomes empty, and trimming keeps surrounding spaces from breaking the
        // 17-character check below.
        this.data.Vin = (data.Vin ?? string.Empty).Trim();
        this.isChecked = this.data.Exempt == true;
        this.saveButtonTitle = this.VehiclePropertyStrings["Update"];
        this.isFormVisible = true;

        BlackBookAggregateResult blackbookData = null;
        Task<List<ImageViewerImage>> vehicleImagesTask = null;

        // A lookup runs only when it is enabled by the rules, the VIN has exactly 17 characters
        // and a vehicle type is chosen.
        if (this.isEnabledBlackbookVinLookup.GetValueOrDefault() && data.Vin.Length == ValidVinLength && data.VehicleType != null)
        {
            blackbookData = await CustomerService.GetBlackbookLookup(data.Vin, data.VehicleType.Value, storeId, data.TagStateId, (int)(data?.Mileage ?? 0), CancellationToken.None);
        }

        // Only check for images if showing the upload.
        if (this.isImageUploadVisible)
        {
            // Only check for photos if there are some, if in a new record, ignore the call.
            if (vehicleData.CustomerVehicleId != null)
            {
                // Show loading, we need to wait for this async call to finish.
                vehicleImagesTask = this.GetVehicleImages(vehicleData.CustomerVehicleId);
                // The loading message is set and rendered before the photo task is awaited further
                // down.
                this.photoUploadMessage = this.VehiclePropertyStrings["LoadingPhotos"];
                this.photoUploadMessageClass = "text-success";
                this.StateHasChanged();
            }
        }

        // blackbookData is also null whenever no lookup was made, for example when lookups are
        // disabled. In that case the else branch marks the VIN as not found and all three fields
        // as needing edit.
        if (blackbookData != null)
        {
            Console.WriteLine("Calling BB for Vin " + data.Vin + "...");

            List<VehicleMileage> mileages = blackbookData.VehicleMileages;
            this.mileages = mileages;
            this.vehicleValueResponseModel = blackbookData;

            string estmatedValue = this.GetEstimatedValue(blackbookData, mileages);
            data.Make = blackbookData.Makes?.First() ?? string.Empty;
            data.Model = blackbookData.Models?.First() ?? string.Empty;
            data.Year = blackbookData.Years?.First().ToString() ?? string.Empty;
            data.EstimatedValue = estmatedValue;
            // "BB" marks the value as coming from the lookup. OnVinBlurAsync sets "User" when the
            // VIN changes.
            data.EstimatedValueSource = "BB";
            // Recording the VIN here stops the next blur on the same VIN from repeating the
            // lookup.
            tempVIN = data.Vin;
            vinNotFound = false;
            makeNeedsEdit = string.IsNullOrEmpty(data.Make) ? true : false;
            modelNeedsEdit = string.IsNullOrEmpty(data.Model) ? true : false;
            yearNeedsEdit = string.IsNullOrEmpty(data.Year) ? true : false;
            Console.WriteLine($"BB retuned Model={data.Make}, Make={data.Model}, Year={data.Year}, Value={data.EstimatedValue}");
        }
        else
        {
            Console.WriteLine("Data not found for Vin " + data.Vin + "...");
            vinNotFound = true;
            makeNeedsEdit = true;
            modelNeedsEdit = true;
            yearNeedsEdit = true;
        }

        // Reset here; OnUpdateVehicleClick recounts the photos on save when there are any.
        this.data.VehicleImageCount = 0;

        Console.WriteLine($"isImageUploadVisible={this.isImageUploadVisible}, vehicleData.CustomerVehicleId={vehicleData.CustomerVehicleId}");
        if (vehicleImagesTask != null)
        {
            // Photos passed in by the caller are used as they are. Otherwise the method waits for
            // the fetch started above.
            viewerImages ??= await vehicleImagesTask;
            Console.WriteLine($"{viewerImages?.Count ?? 0} images retrieved.");

            this.StateHasChanged();
            // Clearing first stops photos of a previously edited vehicle from staying in the
            // viewer.
            await this.imageViewer.ClearImagesAsync();
            await this.imageViewer.AddImagesAsync(viewerImages);

            // This only shows a message. OnUpdateVehicleClick is what blocks a save that has no
            // photos.
            if (this.isImageUploadRequired && viewerImages.Count == 0)
            {
                this.photoUploadMessage = this.VehiclePropertyStrings["VehiclePropertyPhotoOfVehicleIsRequired"];
                this.photoUploadMessageClass = "text-danger";
            }
            else
            {
                this.photoUploadMessage = null;
            }
        }

        this.showEditVehicleSubmitButton = true;
    }

    /// <summary>
    /// Returns the image name up until the first underscore.
    /// </summary>
    /// <param name="filename"></param>
    /// <returns></returns>
    private string GetImageDisplayName(string filename)
    {
        if (string.IsNullOrWhiteSpace(filename))
        {
            return filename;
        }

        int indexOfUnderscore = filename.IndexOf('_');

        // If no underscore then use the '.' preceding the file extension to keep the file extension out of the label.
        if (indexOfUnderscore < 0)
        {
            indexOfUnderscore = filename.IndexOf('.');
        }

        if (indexOfUnderscore > 0)
        {
            return filename.Substring(0, indexOfUnderscore);
        }

        return filename;
    }

    /// <summary>
    /// Runs the template scripts with whether this is the last section and this section's index in
    /// the navigation.
    /// </summary>
    private async Task OnAfterApplicationUpdate(ApplicationSectionDetails applicationSectionDetails)
    {
        await TemplateScriptsHelper.RunScripts(NavigationContext.IsOnLastSection, Application.ApplicationId, NavigationContext.GetSectionIndex(ApplicationSectionType.VehiclePropertyInformation), NavigationContext.Application);
    }

    private void BusyChanged(bool newBusy)
    {
        this.isBusy = newBusy;
    }

    /// <summary>
    /// Example: with mileage 45000, checking the box stores 45000, clears Mileage and sets Exempt
    /// to true, and unchecking restores 45000 with Exempt false. Both fields are then revalidated
    /// so their messages match the new values without a full submit.
    /// </summary>
    private async Task ChangeShowMileage()
    {
        this.isChecked = !this.isChecked;
        if (this.isChecked)
        {
            this.oldMileageValue = this.data.Mileage != null ? this.data.Mileage.Value : null;
            this.data.Mileage = null;
            this.data.Exempt = true;
        }
        else
        {
            this.data.Mileage = this.oldMileageValue;
            this.data.Exempt = false;
        }

        FluentValidationContext<VehiclePropertySectionData> validationContext = this.sectionEditForm.ValidationContext;
        await validationContext.ValidateField(new FieldIdentifier(this.data, "Mileage"));
        await validationContext.ValidateField(new FieldIdentifier(this.data, "Exempt"));
    }

    /// <summary>
    /// The new Guid TempId matches no listed vehicle, which makes OnUpdateVehicleClick append the
    /// vehicle instead of replacing one.
    /// </summary>
    private async Task AddNewVehicleClick()
    {
        this.message = null;
        this.photoUploadMessage = null;
        this.data = new VehiclePropertySectionData { TempId = Guid.NewGuid() };
        this.isChecked = false;
        this.saveButtonTitle = this.VehiclePropertyStrings["AddThisVehicle"];
        this.showEditVehicleSubmitButton = true;
        this.isFormVisible = true;

        // The viewer reference can still be null, for example when the photo area is not rendered.
        if (this.imageViewer != null)
        {
            await this.imageViewer.ClearImagesAsync();
        }
    }

    /// <summary>
    /// Runs only when lookups are enabled and the VIN differs from tempVIN. It first clears make,
    /// model, year and value and marks the source as "User", then stops on a wrong length or
    /// missing type, and otherwise looks up the VIN and fills the fields.
    /// </summary>
    private async Task OnVinBlurAsync()
    {
        try
        {
            if (!this.isEnabledBlackbookVinLookup.GetValueOrDefault())
            {
                Console.WriteLine("BlackBook service is not enabled.");
                return;
            }

            // tempVIN is updated before the checks below. For example, after a 16-character VIN is
            // blurred once, blurring again without changing it neither repeats the validation nor
            // looks it up.
            if (data.Vin != tempVIN)
            {
                tempVIN = data.Vin;
                this.message = null;
                data.Make = string.Empty;
                data.Model = string.Empty;
                data.Year = string.Empty;
                data.EstimatedValue = string.Empty;
                data.EstimatedValueSource = "User";

                FluentValidationContext<VehiclePropertySectionData> validationContext = this.sectionEditForm.ValidationContext;

                if (data.Vin.Length != ValidVinLength)
                {
                    Console.WriteLine("Vin is of the wrong length. No BB call has been issued.");
                    await validationContext.ValidateField(new FieldIdentifier(this.data, "Vin"));

                    return;
                }

                if (data.VehicleType == null)
                {
                    Console.WriteLine("Vehicle Type is required. No BB call has been issued.");
                    await validationContext.ValidateField(new FieldIdentifier(this.data, "VehicleType"));

                    return;
                }

                this.message = this.VehiclePropertyStrings["VehiclePropertySearchingByVIN"];
                this.messageClass = "text-primary";

                Console.WriteLine("Calling BB for Vin " + data.Vin + "...");

                // Call the gateway
                BlackBookAggregateResult bBResult = await CustomerService.GetBlackbookLookup(data.Vin, data.VehicleType.Value, storeId, null, (int)(data?.Mileage ?? 0), CancellationToken.None);

                // Handle no results
                if (bBResult == null || bBResult.Makes == null || string.IsNullOrWhiteSpace(bBResult.Makes.FirstOrDefault()))
                {
                    Console.WriteLine("Data not found for Vin " + data.Vin + "...");
                    message = this.VehiclePropertyStrings["VehiclePropertyVinNotFound"];
                    messageClass = "text-danger";
                    vinNotFound = true;
                    makeNeedsEdit = true;
                    modelNeedsEdit = true;
                    yearNeedsEdit = true;

                    return;
                }

                // Else, store results and populate fields
                mileages = bBResult.VehicleMileages;
                // Stored so a later mileage change can be applied on save.
                vehicleValueResponseModel = bBResult;

                // The estimate is computed before the fields are assigned, using the form's
                // current vehicle type and mileage.
                string estmatedValue = this.GetEstimatedValue(bBResult, bBResult.VehicleMileages);
                data.Make = bBResult.Makes?.FirstOrDefault() ?? string.Empty;
                data.Model = bBResult.Models?.FirstOrDefault() ?? string.Empty;
                data.Year = bBResult.Years?.FirstOrDefault().ToString() ?? string.Empty;

                // Fixes issues with Year range. If we get back multiple years.
                if (data.Year == "0")
                {
                    // A year of "0" is blanked, so yearNeedsEdit below becomes true and the user
                    // enters the year.
                    data.Year = string.Empty;
                }

                data.EstimatedValue = estmatedValue;
                data.EstimatedValueSource = "BB";

                Console.WriteLine($"BB retuned Model={data.Make}, Make={data.Model}, Year={data.Year}, Value={data.EstimatedValue}");

                message = null;
                vinNotFound = false;
                makeNeedsEdit = string.IsNullOrEmpty(data.Make) ? true : false;
                modelNeedsEdit = string.IsNullOrEmpty(data.Model) ? true : false;
                yearNeedsEdit = string.IsNullOrEmpty(data.Year) ? true : false;

                // Trigger form updation
                await validationContext.ValidateField(new FieldIdentifier(this.data, "Year"));
                // Revalidating clears messages raised while these fields were empty.
                await validationContext.ValidateField(new FieldIdentifier(this.data, "Make"));
                await validationContext.ValidateField(new FieldIdentifier(this.data, "Model"));
            }
        }
        catch (Exception e)
        {
            // Any failure in the lookup or validation ends up here and is shown as a message.
            Console.WriteLine(e);
            this.tempVIN = null; // Reset so the lookup runs again on the next blur
            this.message = this.VehiclePropertyStrings["VehiclePropertyAnErrorOccurred-VIN"];
            this.messageClass = "text-danger";
        }
    }

    /// <summary>
    /// Handles the yes/no radio. Its value is stored on the section configuration, and choosing no
    /// clears the secure flag on every vehicle in the application, which are the same objects shown
    /// in vehicles.
    /// </summary>
    private void OnSecureLoanWithVehicleClick(bool showVehicleProperties)
    {
        this.message = null;
        this.showVehicleProperties = showVehicleProperties;
        this.configuration.SecureLoanValue = showVehicleProperties;

        if (!showVehicleProperties)
        {
            this.Application.VehiclePropertySectionData.ForEach(x => x.SecureLoanWithVehicle = false);
        }
    }

    /// <summary>
    /// Returns the new state of a vehicle's secure-loan checkbox. An already selected vehicle is
    /// deselected without any checks. Otherwise a Clone is validated, and required photos are
    /// checked. If either check fails, the vehicle opens in the editor and its current state is
    /// returned; if both pass, the result is true.
    /// </summary>
    private async Task<bool> OnSecureLoanWithVehicleClick(VehiclePropertySectionData vehicleData)
    {
        this.message = null;
        this.photoUploadMessage = null;

        // Deselect the vehicle if it is already selected.
        if (vehicleData.SecureLoanWithVehicle != null)
        {
            if (vehicleData.SecureLoanWithVehicle.Value)
            {
                return !vehicleData.SecureLoanWithVehicle.Value;
            }
        }

        // This local data shadows the field and is given to the form for validation only, so the
        // field data is left unchanged.
        VehiclePropertySectionData data = this.vehicles.FirstOrDefault(x => x.TempId == vehicleData.TempId).Clone();

        this.sectionEditForm.SectionData = data;
        (bool validationResult, object sectionData) validationResult = await this.sectionEditForm.Validate();

        bool validImages = true;
        List<ImageViewerImage> viewerImages = null;

        // A count of 0 or less may only mean the photos were never counted here, so the server is
        // asked before the vehicle is rejected.
        if (this.isImageUploadVisible && this.isImageUploadRequired && vehicleData.VehicleImageCount <= 0)
        {
            viewerImages = await this.GetVehicleImages(vehicleData.CustomerVehicleId);

            validImages = viewerImages.Count > 0;
        }

        if (!validationResult.validationResult || !validImages)
        {
            await OnEditVehicleClick(vehicleData, viewerImages);

            return vehicleData.SecureLoanWithVehicle ?? false;
        }
        else
        {
            return !(vehicleData.SecureLoanWithVehicle ?? false);
        }
    }

    /// <summary>
    /// Gets any existing customers vehicles.
    /// </summary>
    /// <returns></returns>
    private async Task GetAdditionalVehicleInformation()
    {
        Task getCustomerVehiclesTask = this.GetCustomerVehicles(this.Application);
        Task getVehicleRulesTask = this.GetRules(this.Application);

        await Task.WhenAll(getCustomerVehiclesTask, getVehicleRulesTask);
    }

    /// <summary>
    /// Gets customer vehicles for a customer that is logged in.
    /// </summary>
    /// <returns></returns>
    private async Task GetCustomerVehicles(Model.LoanApplication loanApplication)
    {
        if (this.hasCustomerVehicles == true)
        {
            return;
        }

        if (!this.SessionContext.IsAuthenticated)
        {
            return;
        }

        // Started before the vehicles call and awaited later, so both requests are in flight at
        // once.
        Task<List<VehiclePropertyModel>> getCustomerVehiclesInLoanApplicationsTask = this.CustomerService.GetCustomerVehiclesInLoanApplications(loanApplication.ApplicationId);

        List<CustomerVehicle> customerVehicles = await this.CustomerService.GetVehicles(loanApplication.ApplicationId);

        // Mapped vehicles are sorted by Year as a string, descending. Four-digit years sort
        // correctly, for example "2019" before "2005", and an empty year sorts last.
        List<VehiclePropertySectionData> mapped =
            customerVehicles
            .Select
            (
                x => new VehiclePropertySectionData
                {
                    CustomerVehicleId = x.Id,
                    Year = x.VehicleYear?.ToString() ?? string.Empty,
                    Make = x.VehicleMake,
                    Model = x.VehicleModel,
                    Vin = x.VehicleVin ?? string.Empty,
                    AmountOwed = x.AmountOwed,
                    SecureLoanWithVehicle = false,
                    NoLongerOwnThisVehicle = false,
                    InsuranceCoverageType = (InsuranceCoverageType)(x.InsuranceType > 0 ? x.InsuranceType : 0),
                    Mileage = ToNullableUint(x.Mileage),
                    TempId = Guid.NewGuid(),
                    Color = x.VehicleColor,
                    Exempt = x.IsMileageExempt,
                    LocalId = null,
                    SelectedConsentDocumentIds = new uint[0],
                    TagCounty = x.VehicleTagCounty,
                    TagNumber = x.VehicleTagNum,
                    TagStateId = x.VehicleTagStateId,
                    Title = null,
                    TitleNumber = x.VehicleTitleNum,
                    VehicleType = this.GetVehicleType(x.VehicleType),
                    Active = x.Active
                }
            )
            .OrderByDescending(x => x.Year)
            .ToList();

        // A saved vehicle matches an application vehicle by CustomerVehicleId, or by an equal
        // non-blank VIN. Active vehicles are added when missing or give their id to the match.
        // Inactive ones remove their match from the application.
        foreach (VehiclePropertySectionData vehicle in mapped)
        {
            VehiclePropertySectionData vehicleInApplication =
                loanApplication.VehiclePropertySectionData.FirstOrDefault(x => x.CustomerVehicleId == vehicle.CustomerVehicleId || (x.Vin == vehicle.Vin && !string.IsNullOrWhiteSpace(vehicle.Vin)));

            if (vehicle.Active.GetValueOrDefault())
            {
                // Add this vehicle if it does not exist in the application.
                if (vehicleInApplication == null)
                {
                    loanApplication.VehiclePropertySectionData.Add(vehicle);
                }
                else
                {
                    // If we have a vehicle in the application, add the CustomerVehicleId to it.
                    if (vehicleInApplication.CustomerVehicleId == null)
                    {
                        vehicleInApplication.CustomerVehicleId = vehicle.CustomerVehicleId;
                    }
                }
            }
            else
            {
                if (vehicleInApplication != null)
                {
                    // Remove the vehicle from the application if vehicle is inactive.
                    loanApplication.VehiclePropertySectionData.Remove(vehicleInApplication);
                }
            }
        }

        List<VehiclePropertyModel> vehiclesInAnotherLoan = await getCustomerVehiclesInLoanApplicationsTask;

        foreach (VehiclePropertySectionData vehicle in loanApplication.VehiclePropertySectionData)
        {
            // True when another application uses the same vehicle, matched by id or non-blank VIN,
            // to secure its loan. Such a vehicle then has its own secure flag forced to false.
            vehicle.IsUserdInAnotherLoan =
                vehiclesInAnotherLoan.Any(x => (x.CustomerVehicleId == vehicle.CustomerVehicleId || (x.Vin == vehicle.Vin && !string.IsNullOrWhiteSpace(vehicle.Vin))) && x.SecureLoanWithVehicle == true);

            vehicle.SecureLoanWithVehicle = vehicle.IsUserdInAnotherLoan.Value ? false : vehicle.SecureLoanWithVehicle;
        }

        this.hasCustomerVehicles = true;
        // Rebuilt from the application's list, so the displayed list and the application hold the
        // same objects.
        this.vehicles = new ObservableCollection<VehiclePropertySectionData>(this.Application.VehiclePropertySectionData);
        // Shows the vehicle choices when any vehicle already secures this loan.
        this.showVehicleProperties = this.Application.VehiclePropertySectionData.Any(x => x.SecureLoanWithVehicle == true);
    }

    /// <summary>
    /// Examples: "45000" gives 45000, while null, "", "-5" and "45,000" give null.
    /// </summary>
    private uint? ToNullableUint(string s)
    {
        if (uint.TryParse(s, out uint val))
        {
            return val;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Fetches any rules for this section.
    /// </summary>
    /// <param name="loanApplication"></param>
    /// <returns></returns>
    private async Task GetRules(Model.LoanApplication loanApplication)
    {
        if (this.isEnabledBlackbookVinLookup != null)
        {
            return;
        }

        if (!this.SessionContext.IsAuthenticated)
        {
            return;
        }

        uint loanModelId = 0;
        uint storeId = await this.GetStoreId();

        var rules = new List<Rule>
        {
            Rule.LMS_VEHICLE_BLACKBOOK_USE_API,
            Rule.LMS_VEHICLE_BLACKBOOK_OWN_API_AVAILABLE,
            Rule.LMS_VEHICLE_OWN_API_MANUAL_ENTRY,
            Rule.LMS_VEHICLE_BLACKBOOK_RESPONSE_VALUE,
            Rule.LMS_VEHICLE_BLACKBOOK_RESPONSE_VALUE_COMMERCIAL,
        };

        var vehicleRuleValues = await this.SystemProvider.GetRuleValues(rules, storeId, loanModelId);

        // Set to false before the values are read, so even a null response marks the rules as
        // loaded and stops later calls.
        this.isEnabledBlackbookVinLookup = false;
        if (vehicleRuleValues != null)
        {
            bool? isBlackBook = (bool?)vehicleRuleValues.FirstOrDefault(x => (int)x.Rule == (int)Rule.LMS_VEHICLE_BLACKBOOK_USE_API)?.Value;
            bool? isBlackBookOwnApiAvailable = (bool?)vehicleRuleValues.FirstOrDefault(x => (int)x.Rule == (int)Rule.LMS_VEHICLE_BLACKBOOK_OWN_API_AVAILABLE)?.Value;
            this.isEnableManulEntryForVin = (bool)(vehicleRuleValues.FirstOrDefault(x => (int)x.Rule == (int)Rule.LMS_VEHICLE_OWN_API_MANUAL_ENTRY)?.Value ?? false);

            // Lookups need both the use-API rule and the own-API-available rule to be true. A
            // missing rule counts as false.
            this.isEnabledBlackbookVinLookup = isBlackBook.GetValueOrDefault() && isBlackBookOwnApiAvailable.GetValueOrDefault();
            this.blackBookResponseValue = vehicleRuleValues.FirstOrDefault(x => (int)x.Rule == (int)Rule.LMS_VEHICLE_BLACKBOOK_RESPONSE_VALUE)?.String() ?? "whole_rough";

            this.blackBookResponseValueCommercial = vehicleRuleValues.FirstOrDefault(x => (int)x.Rule == (int)Rule.LMS_VEHICLE_BLACKBOOK_RESPONSE_VALUE_COMMERCIAL)?.String() ?? "whole_rough";
        }

        if (this.isEnabledBlackbookVinLookup.GetValueOrDefault())
        {
            Console.WriteLine("BlackBook service is enabled.");
        }
        else
        {
            Console.WriteLine("BlackBook service is not enabled.");
        }
    }

    /// <summary>
    /// The match ignores case. Null, empty and unknown letters give null.
    /// </summary>
    private VehicleType? GetVehicleType(string vehicleTypeLetter)
    {
        vehicleTypeLetter = vehicleTypeLetter ?? string.Empty;
        vehicleTypeLetter = vehicleTypeLetter.ToLower();

        switch (vehicleTypeLetter)
        {
            case "p":
                return VehicleType.Passenger;
            case "m":
                return VehicleType.Motorcycle;
            case "t":
                return VehicleType.Trailer;
            case "r":
                return VehicleType.RV;
            case "c":
                return VehicleType.Commercial;
            case "b":
                return VehicleType.Boat;
            default:
                return null;
        }
    }

    /// <summary>
    /// The inverse of GetVehicleType, always returning a lowercase letter, or null for null and
    /// unknown types.
    /// </summary>
    private string GetVehicleTypeLetter(VehicleType? vehicleType)
    {
        switch (vehicleType)
        {
            case VehicleType.Passenger:
                return "p";
            case VehicleType.Motorcycle:
                return "m";
            case VehicleType.Trailer:
                return "t";
            case VehicleType.Boat:
                return "b";
            case VehicleType.RV:
                return "r";
            case VehicleType.Commercial:
                return "c";
            default:
                return null;
        }
    }

    /// <summary>
    /// Saves this one vehicle straight away, without form validation. A new vehicle receives its
    /// server id through UpdateVehicle.
    /// </summary>
    private async Task OnNoLongerOwnThisVehicleClick(VehiclePropertySectionData vehiclePropertySectionData)
    {
        await this.UpdateVehicle(vehiclePropertySectionData);
    }

    /// <summary>
    /// Returns an empty list without any server call when there is no id. Otherwise it fetches the
    /// photo list and the thumbnail map together and builds viewer images for active photos only.
    /// </summary>
    private async Task<List<ImageViewerImage>> GetVehicleImages(uint? customerVehicleId)
    {
        List<ImageViewerImage> viewerImages = new List<ImageViewerImage>();

        if (!customerVehicleId.HasValue)
        {
            return viewerImages;
        }

        Console.WriteLine($"Getting images for customerVehicleId={customerVehicleId}.");

        Task<List<VehiclePhoto>> imagesTask = this.DocumentService.GetVehiclePhotos(this.Application.ApplicationId, customerVehicleId.Value);
        Task<Dictionary<uint, string>> thumbnailsTask = this.DocumentService.GetVehiclePhotoThumbnailsURLs(this.Application.ApplicationId, customerVehicleId.Value);

        await Task.WhenAll(imagesTask, thumbnailsTask);

        List<VehiclePhoto> images = imagesTask.Result;
        Dictionary<uint, string> thumbnails = thumbnailsTask.Result;

        Console.WriteLine($"Retrieved {images?.Count ?? 0} images.");

        if (images != null && images.Count > 0)
        {
            foreach (VehiclePhoto img in images.Where(x => x.IsActive))
            {
                // A photo without a thumbnail gets a null URL here, which becomes an empty FileUrl
                // below.
                thumbnails.TryGetValue(img.Id, out string thumbnailUrl);

                string displayFilename = this.GetImageDisplayName(img.FullFile);

                // ReferenceId holds the document id as text. OnUpdateVehicleClick parses it back
                // to deactivate photos the user deleted.
                ImageViewerImage viewerImage = new ImageViewerImage
                {
                    CanDelete = true,
                    FileName = img.FullFile,
                    ImageData = null, //Fetched in ImageViewer
                    IsDeleted = false,
                    ReferenceId = img.Id.ToString(),
                    ToolTip = displayFilename,
                    FileUrl = thumbnailUrl ?? string.Empty,
                    HeaderText = displayFilename,
                    FooterText = img.CreatedDate.ToString(this.shortDateFormatString),
                };

                viewerImages.Add(viewerImage);
            }
        }

        return viewerImages;
    }

    /// <summary>
    /// Passenger vehicles use the passenger field name and every other type uses the commercial
    /// one; a null type compares as the enum's default value. The base estimate is adjusted only
    /// when mileage is above 0.
    /// </summary>
    private string GetEstimatedValue(BlackBookAggregateResult vehicleValueResponseModel, List<VehicleMileage> vehicleMileages)
    {
        string tempEstimatedValue = string.Empty;
        string blackbookValueField = data.VehicleType.GetValueOrDefault() == VehicleType.Passenger ? this.blackBookResponseValue : this.blackBookResponseValueCommercial;
        tempEstimatedValue = vehicleValueResponseModel.EstimatedValue.ToString();

        if (data.Mileage != null && data.Mileage > 0)
        {
            tempEstimatedValue = this.GetUpdatedBBValueByMileage(vehicleMileages, tempEstimatedValue, blackbookValueField);
        }

        return tempEstimatedValue;
    }

    /// <summary>
    /// Maps the configured field name to a mileage adjustment column. A name containing "xclean"
    /// gives "extraclean", "clean" gives "clean", "avg" gives "average", and anything else, such as
    /// "whole_rough", gives "clean". The "xclean" test must come first because those names also
    /// contain "clean".
    /// </summary>
    private string GetUpdatedBBValueByMileage(List<VehicleMileage> vehicleMileages, string tempEstimatedValue, string blackbookValueField)
    {
        uint? mileage = data.Mileage;
        string mileageAdjustmentValue = "0";
        string adjustField = "clean";

        if (blackbookValueField.Contains("xclean"))
        {
            adjustField = "extraclean";
        }
        else if (blackbookValueField.Contains("clean"))
        {
            adjustField = "clean";
        }
        else if (blackbookValueField.Contains("avg"))
        {
            adjustField = "average";
        }

        // Bands are inclusive at both ends and parsed as decimals; the first matching band wins.
        // When no band matches, the base estimate is returned unchanged.
        VehicleMileage mileageMatch = vehicleMileages.FirstOrDefault(x => decimal.Parse(x.Beginrange) <= mileage && mileage <= decimal.Parse(x.Endrange));

        if (mileageMatch != null && mileageMatch != null)
        {
            // Picks the band property whose JsonProperty name equals the chosen column and reads
            // its value as text.
            mileageAdjustmentValue = mileageMatch.GetType().GetProperties().FirstOrDefault(x => x.GetCustomAttribute<JsonPropertyAttribute>().PropertyName == adjustField).GetValue(mileageMatch).ToString();
            decimal decimalMileageAdjustmentValue = !string.IsNullOrEmpty(mileageAdjustmentValue) ? decimal.Parse(mileageAdjustmentValue) : decimal.Zero;
            decimal decimalTempEstimatedValue = !string.IsNullOrEmpty(tempEstimatedValue) ? decimal.Parse(tempEstimatedValue) : decimal.Zero;

            // if mileage adjustment is more than 50% reduction in value then reduce by 50%
            // if mileage adjustment is greater than orginal estimated price the add by 50%
            if (Math.Abs(decimalMileageAdjustmentValue) > decimalTempEstimatedValue / 2)
            {
                // The adjustment is capped at half the base value in either direction. For
                // example, with a base of 20000, an adjustment of -12000 becomes -10000 and gives
                // 10000, while +3000 is under the cap and gives 23000.
                decimalMileageAdjustmentValue = Math.Sign(decimalMileageAdjustmentValue) * decimalTempEstimatedValue / 2;
                decimal updateValue = decimalTempEstimatedValue + decimalMileageAdjustmentValue;

                return updateValue.ToString();
            }
            else
            {
                decimal updateValue = decimalTempEstimatedValue + decimalMileageAdjustmentValue;
                return updateValue.ToString();
            }
        }

        return tempEstimatedValue;
    }
}
