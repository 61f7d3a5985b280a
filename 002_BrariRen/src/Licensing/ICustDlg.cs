using System.Drawing;

namespace BrariRen.Licensing
{
    /// <summary>
    /// Interface for clients to use to supply resources to a license dialogue used to activate software tagged with this framework.
    /// </summary>
    public interface ICustDlg
    {
        /// <summary>
        /// Provides an icon that is used in the title bar of the form.
        /// </summary>
        Icon GetIcon();

        /// <summary>
        /// Provides logo on panel at top of form.
        /// </summary>
        /// <returns>Bitmap logo; recommend transparent background</returns>
        Bitmap GetLogo();

        /// <summary>
        /// This provides the background colour of the panel the Logo is drawn in.
        /// </summary>
        /// <returns>Color</returns>
        Color GetLogoBackCol();

        /// <summary>
        /// This is the background colour of the form.
        /// </summary>
        Color GetDlgBackCol();

        /// <summary>
        /// Provides the URI for the server. Allows us to use http or https as we need to. The activation source
        /// </summary>
        System.Uri GetProductUri();
    }
}
