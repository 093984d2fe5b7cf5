namespace DopravaBaliky
{
    /// <summary>
    /// Parcel type of a shipping list (an item of the sVPUL list 'TypBaliku') with its
    /// BalikyFilters row: the parcel conditions and whether closing needs a signature.
    /// </summary>
    public class Typ
    {
        public int ID { get; set; }

        public string IDS { get; set; }

        public string SQLWhere { get; set; }

        public bool Signature { get; set; }

        public string SQLPackNumber { get; set; }
    }
}
