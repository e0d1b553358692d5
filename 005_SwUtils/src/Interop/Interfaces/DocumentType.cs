namespace Interop.Interfaces
{
    /// <summary>What kind of quote a document was analysed for.</summary>
    public enum DocumentType
    {
        PART,
        ASSEMBLY,
        SheetMetal,
        IXREMEX,
        RapidMachining
    }
}
