/*
 * One column condition: column name, value type and value. Clone copies the three fields
 * shallowly, so a reference-type Value is shared by original and copy.
 */
using System;

namespace BELLAREN.Data.Core
{
    public class DataQueryColumn : ICloneable
    {
        public string Column { get; set; }

        public DataQueryColumnValueType ValueType { get; set; }

        public object Value { get; set; }

        public object Clone()
        {
            return new DataQueryColumn
            {
                Column = this.Column,
                ValueType = this.ValueType,
                Value = this.Value
            };
        }
    }
}
