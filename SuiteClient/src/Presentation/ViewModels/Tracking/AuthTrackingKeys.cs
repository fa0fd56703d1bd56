namespace Suite.Client.Presentation.ViewModels.Tracking
{
    /// <summary>
    /// The placements under which sign-in and email verification report their failures.
    /// </summary>
    public static class AuthTrackingKeys
    {
        public const string SigningIn = "signing_in";
        public const string VerifyingEmail = "verifying_email";
    }
}
