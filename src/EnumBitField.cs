/*
 * Stores one boolean per value of an enum type in a BitArray and lets callers read, write, combine
 * and compare those flags by enum value. At construction ValueMap maps each enum value to a bit
 * index, either by its place in the list from Enum.GetValues or, in position mode, by its integer
 * value. Every indexer access goes through that map. If mapping fails, Initialized stays false,
 * and the indexer, Values, Keys and SetBits then throw InvalidOperationException.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

namespace Microsoft.UltraCam.Core.Managed
   {
   public class EnumBitField<EnumType> : IEquatable<EnumBitField<EnumType>>
      {
      #region Constructors
      public EnumBitField()
         {
         m_EnumTypeDefinesBitPosition = false;
         Initialize();
         }

      public EnumBitField(bool enumTypeDefinesBitPos)
         {
         m_EnumTypeDefinesBitPosition = enumTypeDefinesBitPos;
         Initialize();
         }

      /// <summary>
      /// Builds an empty field in the source's mode, then copies the flags over by enum value.
      /// </summary>
      public EnumBitField(EnumBitField<EnumType> bitField) : this(bitField.m_EnumTypeDefinesBitPosition)
         {
         foreach (var valueEntry in bitField.Values)
               this[valueEntry.Key] = valueEntry.Value;
         }
      #endregion

      public void SetBits(bool initialValue)
         {
         if (!Initialized)
            throw new InvalidOperationException("Object not initialized.");

         // Only mapped bits are written; in position mode, indexes with no enum value keep their
         // current state.
         foreach (var type in ValueMap)
            this[type.Key] = initialValue;
         }

      public static EnumBitField<EnumType> operator |(EnumBitField<EnumType> bitField1, EnumBitField<EnumType> bitField2)
         {
         // The result takes its mode from the left operand, and both operands are read by enum
         // value. Fields of different modes therefore still combine per enum value, and an
         // uninitialized operand makes the indexer throw.
         EnumBitField<EnumType> result = new EnumBitField<EnumType>(bitField1.m_EnumTypeDefinesBitPosition);
         foreach (var type in result.Keys)
            {
            result[type] = bitField1[type] | bitField2[type];
            }
         return result;
         }

      public static EnumBitField<EnumType> operator &(EnumBitField<EnumType> bitField1, EnumBitField<EnumType> bitField2)
         {
         EnumBitField<EnumType> result = new EnumBitField<EnumType>(bitField1.m_EnumTypeDefinesBitPosition);
         foreach (var type in result.Keys)
         {
            result[type] = bitField1[type] & bitField2[type];
         }
         return result;
         }

      public static EnumBitField<EnumType> operator ^(EnumBitField<EnumType> bitField1, EnumBitField<EnumType> bitField2)
         {
         EnumBitField<EnumType> result = new EnumBitField<EnumType>(bitField1.m_EnumTypeDefinesBitPosition);
         foreach (var type in result.Keys)
         {
            result[type] = bitField1[type] ^ bitField2[type];
         }
         return result;
         }

      public static EnumBitField<EnumType> GetDifferences(EnumBitField<EnumType> bitField1, EnumBitField<EnumType> bitField2)
         {
         return bitField1 ^ bitField2;
         }

      public bool this[EnumType type]
         {
         get
            {
            if(!Initialized)
               throw new InvalidOperationException("Object not initialized.");

            return m_BitArray[ValueMap[type]];
            }
         set
            {
            if (!Initialized)
               throw new InvalidOperationException("Object not initialized.");

            m_BitArray[ValueMap[type]] = value;
            }
         }

      public IEnumerable<KeyValuePair<EnumType, bool>> Values
         {
         get
         {
            // Enumerated lazily in the order of Enum.GetValues, which Equals relies on when it
            // compares the two sequences.
            foreach (EnumType type in Enum.GetValues(typeof(EnumType)))
               yield return new KeyValuePair<EnumType, bool>(type, this[type]);
         }
         }

      public IEnumerable<EnumType> Keys
         {
         get
         {
            foreach (EnumType type in Enum.GetValues(typeof(EnumType)))
               yield return new KeyValuePair<EnumType, bool>(type, this[type]).Key;
         }
         }

      public int GetNumberBitsSet()
         {
         return Values.Count(valueEntry => valueEntry.Value == true);
         }

      public bool AnyBitSet()
         {
         return Values.Any(item => item.Value == true);
         }

      #region IEquatable<EnumBitField<EnumType>> Members
      public bool Equals(EnumBitField<EnumType> other)
         {
         // Two fields are equal only when both are initialized, use the same mode and hold the
         // same value for each enum value, in the same order.
         if (!Initialized || !other.Initialized)
            return false;

         if (m_EnumTypeDefinesBitPosition != other.m_EnumTypeDefinesBitPosition)
            return false;

         return Values.SequenceEqual(other.Values);
         }
      #endregion

      #region Protected members
      protected BitArray m_BitArray;
      #endregion

      #region Private members
      bool m_EnumTypeDefinesBitPosition;
      #endregion

      #region Private Methods
      private bool Initialize()
         {
         Initialized = false;

         if (!typeof(EnumType).IsEnum)
            throw new ArgumentException("EnumType must be an enumerated type");

         Initialized = InitializeBitMask();
         return Initialized;
         }
      #endregion

      #region Properties
      public bool Initialized
         {
         get;
         private set;
         }

      protected Dictionary<EnumType, int> ValueMap
         {
         get;
         set;
         }

      /// <summary>
      /// Sequential mode needs one bit per enum value, position mode one bit up to the highest
      /// enum value; derived flag classes override this to a fixed width.
      /// </summary>
      protected virtual int NrOfBits
         {
         get
            {
               Array values = Enum.GetValues(typeof(EnumType));
               if (m_EnumTypeDefinesBitPosition)
                  return values.Cast<int>().DefaultIfEmpty(-1).Max() + 1;
               return values.Length;
            }
         }
      #endregion

      #region Protected Methods

      protected bool InitializeBitMask()
         {
         try
            {
            Array values = Enum.GetValues(typeof(EnumType));
            IEnumerator iter = values.GetEnumerator();

            // NrOfBits is virtual and is called here during base construction, so a derived
            // override runs before the derived constructor body. The flag classes return constants
            // and need no state of their own.
            m_BitArray = new BitArray(NrOfBits);
            ValueMap = new Dictionary<EnumType, int>();

            if (!m_EnumTypeDefinesBitPosition)
               {
               int index = 0;
               while (iter.MoveNext())
                  {
                  // Sequential mode gives each enum value its place in the sorted value list as
                  // its index, e.g. values 1, 4 and 16 map to bits 0, 1 and 2.
                  ValueMap[(EnumType)iter.Current] = index;
                  m_BitArray[index] = false;
                  ++index;
                  }
               }
            else
               {
               while (iter.MoveNext())
                  {
                  // Position mode uses the integer value as the bit index. A negative value, or
                  // one past the array length, throws and is caught below.
                  int bit = (int)iter.Current;
                  ValueMap[(EnumType)iter.Current] = bit;
                  m_BitArray[bit] = false;
                  }
               }

            return true;
            }
         catch (Exception)
            {
            // On failure both maps are cleared and false is returned, which leaves Initialized
            // false.
            ValueMap = null;
            m_BitArray = null;
            }

         return false;
         }
      #endregion
      }
   }
