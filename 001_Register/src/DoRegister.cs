using System;

namespace Register
{
    class DoRegister
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for COM-based dialogs and controls.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            new BrariRen.PrintForm.PrintForm(true);
        }
    }
}
