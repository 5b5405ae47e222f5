using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Enemy villages read from an XML TextAsset: &lt;levels&gt; holds one &lt;village&gt; per level,
/// each with &lt;item Index=".." Level=".."/&gt; buildings.
/// </summary>
public class VillagesInfo
{
    public class Item
    {
        /// <summary>
        /// Building type: 0 castle, 1 windmill, 2 mine, 3 treasury, 4 barn, 5 archer tower,
        /// 6 cannon tower, 7 wizard tower.
        /// </summary>
        public int Index;
        public int Level;
    }

    public class Village
    {
        public List<Item> items = new List<Item>();
    }

    public List<Village> levels = new List<Village>();

    public VillagesInfo(string path)
    {
        var asset = Resources.Load<TextAsset>(path);
        var doc = XDocument.Parse(asset.text);

        foreach (var villageElement in doc.Root.Elements("village"))
        {
            var village = new Village();
            village.items = villageElement.Elements("item").Select(e => new Item
            {
                Index = (int) e.Attribute("Index"),
                Level = (int) e.Attribute("Level")
            }).ToList();
            levels.Add(village);
        }
    }
}
