/*
 * Carries two independent boolean flags, AppAuth and LogoAuth, as settable properties.
 */
namespace RenbeNor.Domain {
    public class AppAuthResponse
    {
        public bool AppAuth { get; set; }
        public bool LogoAuth { get; set; }
    }
}
