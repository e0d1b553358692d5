namespace Shared.WcfTypes.Materials
{
    /// <summary>The material selected for a quote, as the quoting service sends it.</summary>
    public class MaterialWCF
    {
        public int MaterialGroupId { get; set; }
    }
}
