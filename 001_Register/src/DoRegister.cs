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
            BrariRen.PrintForm.PrintForm VendorHost = new BrariRen.PrintForm.PrintForm(true);
        }
    }
}
