namespace Zenlaria.Shared.Api.Models.CustomerPortal.PasswordRecovery;

// Answers of the password reset calls; this project reads none of their fields.

public class PasswordRecoveryOptionsResponseModel
{
}

public class PasswordResetTextAttempt
{
}

public class PasswordRecoveryEmail
{
}

public class PasswordRecoveryEmailResetVerifyResponseModel
{
}

public class MobileProfilePasswordResetModel
{
}
