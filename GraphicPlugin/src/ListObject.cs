/*
 * Holds one detector entry for display: name, id, numeric detector type, unit and colour. ToString
 * yields the name so list controls show it, and CompareTo orders entries by descending id.
 */
using System;
using System.Drawing;

namespace GraphicPlugin
{
    public class ListObject : IComparable
    {
        private string _name;
        private string _unit;
        private int _id;
        private int _type;
        private Color _color;

        public ListObject(string name, int id, int type, string unit, Color color)
        {
            _name = name;
            _id = id;
            _type = type;
            _color = color;
            _unit = unit;
            // For fuel level and fuel rate, the unit argument is replaced with "л"; setting Type
            // afterwards leaves Unit unchanged.
            if (_type == (int)DETECTOR_TYPE.DETECTOR_TYPE_FUEL_LEVEL || _type == (int)DETECTOR_TYPE.DETECTOR_TYPE_FUEL_RATE)
                _unit = "л";
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public int Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public override string ToString()
        {
            return _name;
        }

        public int CompareTo(object obj)
        {
            // If obj is null or not a ListObject, other is null and the next line throws a
            // NullReferenceException.
            ListObject other = obj as ListObject;
            // The comparison is reversed: comparing id 3 with id 7 returns 1, so a sort puts 7
            // before 3.
            if (other._id > _id)
                return 1;
            if (other._id < _id)
                return -1;
            return 0;
        }
    }
}
