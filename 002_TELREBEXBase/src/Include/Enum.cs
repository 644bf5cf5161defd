namespace TELREBEX.Base.Include
{
    /// <summary>
    /// Enums of this project that the code names as Enum.X (this type is found before System.Enum).
    /// </summary>
    public static class Enum
    {
        /// <summary>
        /// What a NumberLabel shows; a click moves on 0->1->2->3->4.
        /// </summary>
        public enum NumberType
        {
            Default = 0,
            Value = 1,
            Code = 2,
            NumberCode = 3,
            CodeNumber = 4
        }
    }
}
