/*
 * Defines the user-facing exceptions raised when a document cannot be quoted. Each class but the
 * last derives from MessageException and has two constructors. The parameterless one passes a
 * fixed English message through this(...) to the one taking a custom message, so both reach the
 * base the same way. Marker interfaces sort them: most carry IDocumentException,
 * WrongConfigurationException carries IConfiguraionException, and two carry none.
 */
using System;
using System.Linq;
using Utils;
using Interop;

namespace SwUtils
{
    public class NoOpenedDocumentException : MessageException, IDocumentException
    {
        /// <summary>
        /// The default text is chained through this(...), so the string constructor is the only one
        /// that calls the base.
        /// </summary>
        public NoOpenedDocumentException() : this("Please, open Part or Assembly document first.") { }
        public NoOpenedDocumentException(string Message) : base(Message) { }
    }
    public class DocumentNotSavedException : MessageException, IDocumentException
    {
        public DocumentNotSavedException() : this("Please save current document before quoting.") { }
        public DocumentNotSavedException(string Message) : base(Message) { }
    }
    /// <summary>
    /// Carries IConfiguraionException rather than IDocumentException, the only MessageException
    /// here that does.
    /// </summary>
    public class WrongConfigurationException : MessageException, IConfiguraionException
    {
        public WrongConfigurationException() : this("SheetMetal Feature active in another configuration") { }
        public WrongConfigurationException(string Message) : base(Message) { }
    }
    public class NoSheetMetalException : MessageException, IDocumentException
    {
        public NoSheetMetalException() : this("Opened document does not contain any Sheet Metal.") { }
        public NoSheetMetalException(string Message) : base(Message) { }
    }
    /// <summary>
    /// Implements no marker interface, like SheetMetalInMachiningExeption below, so a check for
    /// IDocumentException will not match it.
    /// </summary>
    public class NoDocumentInZIPExeption : MessageException
    {
        public NoDocumentInZIPExeption() : this("Provided ZIP file didn't contain any quotable files.") { }
        public NoDocumentInZIPExeption(string Message) : base(Message) { }
    }
    public class SheetMetalInMachiningExeption : MessageException
    {
        public SheetMetalInMachiningExeption() : this("Machining Assemblies cannot contain sheet metal parts.") { }
        public SheetMetalInMachiningExeption(string Message) : base(Message) { }
    }
    /// <summary>
    /// Its message covers both directions: part to assembly and assembly to part.
    /// </summary>
    public class ChangePartToAssemblyQuoteException : MessageException, IDocumentException
    {
        public ChangePartToAssemblyQuoteException() : this("Can't change quote item from part to assembly or vice versa. Please, use the same file type or create new quote item.") { }
        public ChangePartToAssemblyQuoteException(string Message) : base(Message) { }
    }
    public class NoFacesException : MessageException, IDocumentException
    {
        public NoFacesException() : this("Program error; no faces found in part analysis.") { }
        public NoFacesException(string Message) : base(Message) { }
    }
    /// <summary>
    /// Opposite case to NoSheetMetalException; its default text tells the user to change the
    /// process to Sheet Metal.
    /// </summary>
    public class HasSheetMetalException : MessageException, IDocumentException
    {
        public HasSheetMetalException() : this("Opened document contains Sheet Metal components. Please change the process to Sheet Metal") { }
        public HasSheetMetalException(string Message) : base(Message) { }
    }

    public class AssemblyAreNotAllowedFor3d : MessageException, IDocumentException
    {
        public AssemblyAreNotAllowedFor3d() : this("Assemblies are not allowed for 3D printing. Please open a part file.") { }
        public AssemblyAreNotAllowedFor3d(string Message) : base(Message) { }
    }
    /// <summary>
    /// NoSheetMetalComponentsException, NoMachiningComponentsException and NoComponentsException
    /// share one pattern: an assembly with zero components of the needed kind.
    /// </summary>
    public class NoSheetMetalComponentsException : MessageException, IDocumentException
    {
        public NoSheetMetalComponentsException() : this("Assembly must contain at least one sheet metal component to be priced.") { }
        public NoSheetMetalComponentsException(string Message) : base(Message) { }
    }
    public class NoMachiningComponentsException : MessageException, IDocumentException
    {
        public NoMachiningComponentsException() : this("Assembly must contain at least one machining component to be priced.") { }
        public NoMachiningComponentsException(string Message) : base(Message) { }
    }
    /// <summary>
    /// Like HasSheetMetalException, but its text speaks of assembly components.
    /// </summary>
    public class HasSheetMetalComponentsException : MessageException, IDocumentException
    {
        public HasSheetMetalComponentsException() : this("Assembly cannot sheet metal components to be priced.") { }
        public HasSheetMetalComponentsException(string Message) : base(Message) { }
    }
    public class SameNameException : MessageException, IDocumentException
    {
        public SameNameException() : this("Unfortunately we cannot add more than one item with the same name. Please change the document name to continue.") { }
        public SameNameException(string Message) : base(Message) { }
    }
    public class NoComponentsException : MessageException, IDocumentException
    {
        public NoComponentsException() : this("Assembly must contain at least one unsuppressed component to be priced.") { }
        public NoComponentsException(string Message) : base(Message) { }
    }

    /// <summary>
    /// Covers both more than one and fewer than one solid body; NoBodyException below is a separate
    /// type for the zero-body case.
    /// </summary>
    public class NotSingleBodyException : MessageException, IDocumentException
    {
        public NotSingleBodyException() : this("Parts with more/less than one solid body are not supported.") { }
        public NotSingleBodyException(string Message) : base(Message) { }
    }
    public class NoBodyException : MessageException, IDocumentException
    {
        public NoBodyException() : this("Document must contain at least one solid body.") { }
        public NoBodyException(string Message) : base(Message) { }
    }
    /// <summary>
    /// Derives from Exception directly, so it has no message constructor and keeps the default
    /// Exception message. It carries ILogMeException and IConfiguraionException as markers.
    /// </summary>
    public class UnresolvedValidationErrors : Exception, ILogMeException, IConfiguraionException
    {
        public UnresolvedValidationErrors()
        {
            
        }
    }
}
