namespace PimsReporting
{
    /// <summary>A quality (property) as the quality tag maps hold it.</summary>
    public class GeneralProperty
    {
        public string PropertyName { get; set; }
    }

    /// <summary>A process unit: its ID, tag name and description.</summary>
    public class UnitIdentity
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

    /// <summary>The blend, quality and utility that a susceptibility row belongs to.</summary>
    public class SuscepInfoID
    {
        public int BlendID { get; set; }
        public int QualityID { get; set; }
        public int UtilityID { get; set; }
    }

    /// <summary>A recursed property of a stream.</summary>
    public class StreamProperty
    {
        public int StreamID { get; set; }
        public int PropertyID { get; set; }
        public string StreamName { get; set; }
        public string PropertyName { get; set; }
    }
}
