using System.Collections;
using System.Drawing;
using System.Drawing.Printing;

namespace BrariRen.Printing
{
	/// <summary>
	/// Prints its <see cref="IChainedDocument" /> instances one after another as one print job.
	/// Each document goes on below the one before it on the same page, or on a new page when it
	/// does not fit into what is left.
	/// </summary>
	public class PrintChainManager : PrintDocument
	{
		private ArrayList _documents = new ArrayList();
		// the document whose turn it is
		private int _current = 0;

		/// <summary>
		/// Adds a document to the end of the chain.
		/// </summary>
		public void Add(IChainedDocument document)
		{
			_documents.Add(document);
		}

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			base.OnBeginPrint(e);
			_current = 0;
			foreach (IChainedDocument document in _documents)
			{
				document.ChainBeginPrint(this, e);
			}
		}

		protected override void OnQueryPageSettings(QueryPageSettingsEventArgs e)
		{
			base.OnQueryPageSettings(e);
			if (_current < _documents.Count)
			{
				((IChainedDocument) _documents[_current]).ChainQueryPageSettings(e);
			}
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			base.OnPrintPage(e);
			Rectangle left = e.MarginBounds;
			while (_current < _documents.Count)
			{
				// nothing left of this page: the document gets the next one
				if (left.Height <= 0)
				{
					e.HasMorePages = true;
					return;
				}
				e.HasMorePages = false;
				Rectangle used = ((IChainedDocument) _documents[_current]).ChainPrintPage(e, left);
				if (e.HasMorePages)
				{
					// did not fit: the same document gets the whole margin area of the next page
					return;
				}
				_current++;
				left = new Rectangle(left.Left, used.Bottom, left.Width, left.Bottom - used.Bottom);
			}
			e.HasMorePages = false;
		}

		protected override void OnEndPrint(PrintEventArgs e)
		{
			base.OnEndPrint(e);
			foreach (IChainedDocument document in _documents)
			{
				document.ChainEndPrint(e);
			}
		}
	}
}
