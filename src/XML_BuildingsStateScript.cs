/*
 * Root of the saved XML: a list of building entries, each written as a BuildingObject element
 * inside Buildings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("BuildingsState")]
public class XML_BuildingsStateScript
{
    [XmlArray("Buildings"), XmlArrayItem("BuildingObject")]
    public List<XML_BuildingDataScript> Buildings = new List<XML_BuildingDataScript>();

    public void AddItem(XML_BuildingDataScript item)
    {
        Buildings.Add(item);
    }

    /// <summary>
    /// Refreshes every entry from its live building; entries with no instance keep their loaded
    /// values.
    /// </summary>
    public void Update()
    {
        foreach (var building in Buildings)
        {
            building.Update();
        }
    }
}
