namespace ExpoAcc.My
{
    /// <summary>
    /// The My namespace's entry point that Visual Basic writes for itself: the application and
    /// the computer objects.
    /// </summary>
    internal static class MyProject
    {
        private static MyApplication _Application;
        private static MyComputer _Computer;

        internal static MyApplication Application
        {
            get
            {
                if (_Application == null)
                {
                    _Application = new MyApplication();
                }
                return _Application;
            }
        }

        internal static MyComputer Computer
        {
            get
            {
                if (_Computer == null)
                {
                    _Computer = new MyComputer();
                }
                return _Computer;
            }
        }
    }
}
