/*
 * A shield shop table row holding id, time and gem values, read after the shared columns.
 */
using System;
using System.Collections.Generic;

namespace TALNEZO
{
    public class SDShieldShop: SDAbstract
    {
        public SDShieldShop()
        {

        }

        public override void setData (Dictionary<string, Object> entry)
        {
            base.setData (entry);
            ID = ShortCut.Get<int> (entry, "id");
            Time = ShortCut.Get<int> (entry, "time");
            Gem = ShortCut.Get<int> (entry, "gem");
        }

        public int ID { get; set; }
        public int Time { get; set; }
        public int Gem { get; set; }
    }
}
