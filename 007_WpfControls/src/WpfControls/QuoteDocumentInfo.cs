/*
 * Base quote data, holding only a document name, which each control shows as its title.
 */
namespace WpfControls
{
    public class QuoteDocumentInfo
    {
        public string DocumentName;

        public QuoteDocumentInfo() { }

        public QuoteDocumentInfo(string docName) : this()
        {
            DocumentName = docName;
        }
    }
}
