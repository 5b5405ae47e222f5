/*
 * Saved state of a barracks, adding its units and production queue to the base building data.
 * Update snapshots both from the live BarracksScript, and Restore recreates the units by index
 * before handing off to the base.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class XML_BarracksData : XML_BuildingDataScript
{
	/// <summary>
	/// Parameterless constructor that XmlSerializer needs to create instances when loading.
	/// </summary>
	public XML_BarracksData ()
	{
		
	}
	public XML_BarracksData (string name, Vector3 position, int level, int cellNumber, float buildingTime, List<int> unitsList, List<BarracksScript.Stack> stackList)
				: base (name, position, level, cellNumber, buildingTime)
	{
		UnitsList = unitsList;
		StackList = stackList;
	}

	[XmlElement ("UnitsList")]
	public List<int> UnitsList { get; set; }
	[XmlElement ("StackList")]
	public List<BarracksScript.Stack> StackList { get; set; }

	public override void Restore ()
	{
		var barracks = _inst.GetComponent<BarracksScript> ();
		// Units are recreated before the producing stack is assigned and before base.Restore sets
		// level and timer.
		foreach (int index in UnitsList) {
			barracks.CreateUnit (index);
		}
		barracks.UnitsProducingStack = StackList;
		base.Restore ();
	}

	public override void Update ()
	{
		if (!_inst)
			return;
		// Stored as the int list from GetUnitsIndices, which Restore later feeds to CreateUnit one
		// by one.
		UnitsList = _inst.GetComponent<BarracksScript> ().GetUnitsIndices ();
		StackList = _inst.GetComponent<BarracksScript> ().UnitsProducingStack;
		base.Update ();
	}
}
