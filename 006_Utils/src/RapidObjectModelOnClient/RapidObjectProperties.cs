namespace RapidObjectModelOnClient
{
    /// <summary>One primitive property of an object, as ObjectHelper.GetAllPrimitiveProperties takes it.</summary>
    public class RapidObjectProperties
    {
        public string OriginalClassName { get; set; }
        public string PropertyName { get; set; }
        public string PropertyType { get; set; }
        /// <summary>
        /// Held as text, whatever PropertyType names.
        /// </summary>
        public string PropertyValue { get; set; }
    }
}
