namespace ExpoAcc.My
{
    using System.CodeDom.Compiler;

    using System.Diagnostics;

    using System.ComponentModel;

    /// <summary>
    /// Provides application events for the MyApplication.
    /// </summary>
    [GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.ConsoleApplicationBase
    {

        [DebuggerNonUserCode()]
        public MyApplication()
        {
        }
    }

    [GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal class MyComputer : global::Microsoft.VisualBasic.Devices.Computer
    {

        [DebuggerHiddenAttribute()]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public MyComputer() :
            base()
        {
        }
    }
}
