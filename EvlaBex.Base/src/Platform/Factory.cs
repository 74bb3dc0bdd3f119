namespace EvlaBex.Base.Platform
{
    /// <summary>
    /// Holds the platform services that the app hands in at start.
    /// </summary>
    public static class Factory
    {
        public static IUIThread UI { get; private set; }
        public static IHttpUtility HttpUtility { get; private set; }
        public static ILocalStorage LocalStorage { get; private set; }

        public static void Initialize(IUIThread ui, IHttpUtility httpUtility, ILocalStorage localStorage)
        {
            UI = ui;
            HttpUtility = httpUtility;
            LocalStorage = localStorage;
        }
    }

    /// <summary>
    /// Shorthand for the UI thread handed to Factory.Initialize.
    /// </summary>
    public static class UI
    {
        public static void Invoke(System.Action a)
        {
            Factory.UI.Invoke(a);
        }

        public static void ShowMessage(string message)
        {
            Factory.UI.ShowMessage(message);
        }
    }
}
