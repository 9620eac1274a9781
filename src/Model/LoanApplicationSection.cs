/*
 * Pairs a section's data with its configuration in one record, compared by value.
 */
namespace Zenlaria.Lms.App.LoanApplication.UI.Model;

public record LoanApplicationSection<TSectionDataType, TSectionConfigurationType>(TSectionDataType Data, TSectionConfigurationType Configuration);
