using System;

namespace Interop
{
    /// <summary>An assembly that should be quoted by its parts has no part component.</summary>
    public class AssemblyHasNoPartsException : Exception
    {
        public AssemblyHasNoPartsException(string message) : base(message) { }
    }

    /// <summary>A model could not be processed for quoting; the message says which model and why.</summary>
    public class ProcessingException : Exception
    {
        public ProcessingException(string message) : base(message) { }
    }

    public class MachinedPartProcessingException : ProcessingException
    {
        public MachinedPartProcessingException(string message) : base(message) { }
    }

    public class SheetMetalPartProcessingException : ProcessingException
    {
        public SheetMetalPartProcessingException(string message) : base(message) { }
    }

    /// <summary>The part's geometry is beyond what the analysis can price.</summary>
    public class PartTooComplexException : ProcessingException
    {
        public PartTooComplexException(string message) : base(message) { }
    }
}
