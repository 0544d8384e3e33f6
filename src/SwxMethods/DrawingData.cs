namespace DimIQ.SwxMethods
{
    /// <summary>
    /// A drawing's balloon record: the balloons placed and the ones the user deleted.
    /// </summary>
    public class DrawingData
    {
        public InspBalloon[] InspectionDims { get; set; }
        public InspBalloon[] DeletedInspBalloons { get; set; }
    }

    public class InspBalloon
    {
        public int BalloonNum { get; set; }
        public string Item { get; set; }
        public string ItemName { get; set; }
        public string SheetName { get; set; }
        public string ViewName { get; set; }
    }
}
