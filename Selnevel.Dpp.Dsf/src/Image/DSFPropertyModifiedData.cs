/*
 * Records one property id with its value before and after a change, both boxed as object.
 */
using System;

namespace Selnevel.Dpp.Dsf.Image
{
    public class DSFPropertyModifiedData
    {
        public UInt32 Id { set; get; }
        public Object OldValue { set; get; }
        public Object NewValue { set; get; }

        public DSFPropertyModifiedData(UInt32 id, Object old, Object value)
        {
            Id = id;
            OldValue = old;
            NewValue = value;
        }
    }
}
