/*
 * Loads tower definitions from an XML content file into a static list shared by every instance.
 * TowerManager.GetTowerData searches that list by element, type and level.
 */
namespace GameMaterial
{
    using GameMaterial.Entities.Towers;
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    
    public class TowerDictionary
    {
        /// <summary>
        /// Static, so one LoadData call fills it for the whole program.
        /// </summary>
        public static List<DTower> Dictionary_Tower = new List<DTower>();

        public TowerDictionary()
        {
        }

        public void LoadData()
        {
            // Cleared first, so calling LoadData again replaces the entries rather than
            // duplicating them.
            Dictionary_Tower.Clear();
            using Stream towerStream = TitleContainer.OpenStream("Content\\Resources\\TowerDictionary.xml");
            IEnumerable<XElement> towerElements = from x in XDocument.Load(towerStream).Document.Descendants(XName.Get("DTower"))
                select x;
            foreach (XElement element in towerElements)
            {
                DTower item = new DTower();
                // Enum names must match exactly because ignoreCase is false. A missing attribute
                // or child element throws and stops the load, leaving the earlier entries in the
                // list.
                item.element = (Tower.TowerElement)Enum.Parse(typeof(Tower.TowerElement), element.Attribute("Element").Value, false);
                item.type = (Tower.TowerType)Enum.Parse(typeof(Tower.TowerType), element.Attribute("Type").Value, false);
                item.level = int.Parse(element.Attribute("Level").Value);
                // uDamage is stored as a whole percentage and divided by 100, so 25 becomes 0.25;
                // the other five values stay integers.
                item.stats = new Stats(int.Parse(element.Element(XName.Get("stats")).Element(XName.Get("damage")).Value), int.Parse(element.Element(XName.Get("stats")).Element(XName.Get("cost")).Value), int.Parse(element.Element(XName.Get("stats")).Element(XName.Get("range")).Value), int.Parse(element.Element(XName.Get("stats")).Element(XName.Get("fireRate")).Value), int.Parse(element.Element(XName.Get("stats")).Element(XName.Get("uDamage")).Value) / 100f, int.Parse(element.Element(XName.Get("stats")).Element(XName.Get("uDuration")).Value));
                Dictionary_Tower.Add(item);
            }
        }
    }
}
