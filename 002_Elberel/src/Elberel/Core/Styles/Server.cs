namespace ElbeRel.Core.Styles
{
    // The style API's view of this user: the owner whose cloud styles are looked up first.
    public static class Server
    {
        public static string GetAtributLocalizacao => UserPreferences.Read("ElbeRel.User", "");
    }
}
