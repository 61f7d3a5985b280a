using System.Drawing;
using System.Drawing.Printing;

namespace BrariRen.Printing
{
	/// <summary>
	/// A document that a <see cref="PrintChainManager" /> prints as part of one print job.
	/// </summary>
	public interface IChainedDocument
	{
		/// <summary>
		/// Called once at the start of the job, so the document shares the manager's
		/// controller and printer settings.
		/// </summary>
		void ChainBeginPrint(PrintChainManager printChainManager, PrintEventArgs e);

		/// <summary>
		/// Prints into the bounds given and returns the part of them used. Setting
		/// e.HasMorePages tells the manager that the document did not fit.
		/// </summary>
		Rectangle ChainPrintPage(PrintPageEventArgs e, Rectangle r);

		/// <summary>
		/// Called once at the end of the job.
		/// </summary>
		void ChainEndPrint(PrintEventArgs e);

		/// <summary>
		/// Called before each page on which it is this document's turn.
		/// </summary>
		void ChainQueryPageSettings(QueryPageSettingsEventArgs e);
	}
}
