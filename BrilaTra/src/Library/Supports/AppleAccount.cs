namespace BrilaTra.Library.Supports
{
    /// <summary>
    /// What Sign in with Apple hands back; name and e-mail come only on the first sign-in.
    /// </summary>
    public class AppleAccount
    {
        public string UserId { get; set; }

        public string Name { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }
    }
}
