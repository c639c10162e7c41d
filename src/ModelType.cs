namespace PimsReporting
{
    /// <summary>
    /// Layout of the planning model.
    /// </summary>
    public enum ModelType
    {
        Standard,//PIMS Standard

        MultiPeriod,//PIMS multiperiod
        
        MultiPlant,//PIMS multi-plant
        
        MultiPeriodPlant, //PIMS MultiPeriod-plant

        OnlineRig
    }
}
