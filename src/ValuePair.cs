using System.Runtime.Serialization;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Representing a dual set of data.
    /// </summary>
    /// <typeparam name="ValueType1">A value type</typeparam>
    /// <typeparam name="ValueType2">A value type</typeparam>
    [DataContract]
    public class ValuePair<ValueType1, ValueType2>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ValuePair()
        {
            // For reference types both values start out as null.
            Value1 = default(ValueType1);
            Value2 = default(ValueType2);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        public ValuePair(ValueType1 value1, ValueType2 value2)
        {
            Value1 = value1;
            Value2 = value2;
        }

        /// <summary>
        /// First value in this pair
        /// </summary>
        [DataMember]
        public ValueType1 Value1 { get; set; }

        /// <summary>
        /// First value in this pair
        /// </summary>
        public ValueType1 Item1
        {
            get
            {
                // Item1 and Item2 are aliases with no storage of their own. Only Value1 and Value2
                // are data members, so serialized data carries just those two names.
                return Value1;
            }
            set
            {
                Value1 = value;
            }
        }

        /// <summary>
        /// Second value in this pair
        /// </summary>
        [DataMember]
        public ValueType2 Value2 { get; set; }

        /// <summary>
        /// Second value in this pair
        /// </summary>
        public ValueType2 Item2
        {
            get
            {
                return Value2;
            }
            set
            {
                Value2 = value;
            }
        }
    }
}
