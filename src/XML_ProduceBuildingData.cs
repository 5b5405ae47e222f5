/*
 * Saved state of a resource-producing building, adding its stored resource count to the base data.
 * Update and Restore copy that count to and from the live ProducerBuildingScript, then call the
 * base for the shared fields.
 */
using UnityEngine;
using System.Xml.Serialization;

public class XML_ProduceBuildingData : XML_BuildingDataScript
{
    public XML_ProduceBuildingData()
    {
        
    }
    public XML_ProduceBuildingData(string name, Vector3 position, int level, int cellNumber, float buildingTime, float resourcesCount) : base(name, position, level, cellNumber, buildingTime)
    {
        ResourcesCount = resourcesCount;
    }

    [XmlElement("ResourcesCount")]
    public float ResourcesCount { get; set; }

    public override void Restore()
    {
        // The count is set before base.Restore, so it is in place when SetupAfterLoading runs.
        _inst.GetComponent<ProducerBuildingScript>().ResourcesCount = ResourcesCount;
        base.Restore();
    }

    public override void Update()
    {
        if (!_inst)
            return;
        // Kept as a float, so fractional production survives a save and load.
        ResourcesCount = _inst.GetComponent<ProducerBuildingScript>().ResourcesCount;
        base.Update();
    }
}
