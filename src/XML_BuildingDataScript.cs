using UnityEngine;
using System.Xml.Serialization;
using System;

/// <summary>
/// Saved state of one placed building. Update copies from the live instance, and Restore applies the
/// state to a newly created one.
/// </summary>
[XmlType("BuildingData")]
public class XML_BuildingDataScript
{
    protected GameObject _inst;

    public XML_BuildingDataScript()
    {
        
    }

    public XML_BuildingDataScript(string name, Vector3 position, int level, int cellNumber, float buildingTime)
    {
        Name = name;
        Position = position;
        Level = level;
        FirstGridCellOrdinalNumber = cellNumber;
        BuildingTime = buildingTime;
    }

    /// <summary>
    /// Write-only, so XmlSerializer skips it. It must be set before Restore or Update can do
    /// anything.
    /// </summary>
    public GameObject Inst
    {
        set { _inst = value; }
    }

    [XmlElement("Type")]
    public string Name { get; set; }
    [XmlElement("Position")]
    public Vector3 Position { get; set; }
    [XmlElement("Level")]
    public int Level { get; set; }
    [XmlElement("GridPosition")]
    public int FirstGridCellOrdinalNumber { get; set; }
    [XmlElement("BuildingTime")]
    public float BuildingTime { get; set; }

    public virtual void Restore()
    {
        // BuildingTime is the remaining build seconds, and the time passed since the last exit is
        // taken off it.
        if (BuildingTime > 0)
        {
            // Ticks are 100 ns, so dividing gives whole seconds, e.g. 300 s left after 120 s away
            // leaves 180.
            long offset = (DateTime.Now.Ticks - MApplication.instance.profile.lastExitTime) / TimeSpan.TicksPerSecond;
            float value = BuildingTime - offset;
            // A build that finished while away is kept at 0.01 instead of 0, so the timer stays
            // positive while IsBuilding is set.
            BuildingTime = (value <= 0) ? 0.01f : value;
            _inst.GetComponent<BuildingBaseScript>().IsBuilding = true;
        }

        // Level, cell and timer are assigned before SetupAfterLoading runs.
        BuildingBaseScript buildScr = _inst.GetComponent<BuildingBaseScript>();
        buildScr.CurrentLevel = Level;
        buildScr.GridCellOrdinalNumber = FirstGridCellOrdinalNumber;
        buildScr.BuildingTimer = BuildingTime;
        buildScr.SetupAfterLoading();
    }

    public virtual void Update()
    {
        if (!_inst)
            return;
        Position = _inst.transform.position;
        Level = _inst.GetComponent<BuildingBaseScript>().CurrentLevel;
        FirstGridCellOrdinalNumber = _inst.GetComponent<BuildingBaseScript>().GridCellOrdinalNumber;
        BuildingTime = _inst.GetComponent<BuildingBaseScript>().BuildingTimer;
    }
}
