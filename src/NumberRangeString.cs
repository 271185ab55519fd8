using System;
using System.Linq;
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// provides helper functions for working with string presentations of number lists including intervals
    /// </summary>
    public static class NumberRangeString
    {
        /// <summary>
        /// converts a list of integer numbers to a string representation also merges continuous numbers to an range
        /// </summary>
        /// <param name="items">the list of items</param>
        /// <param name="delimiter">the delimiter used</param>
        /// <returns>the string representation</returns>
        public static string ToString(List<UInt32> items, char delimiter = ';')
        {
            string returnValue = "";

            List<UInt32[]> ranges = new List<UInt32[]>();

            // A null list gives an empty string.
            if (items != null)
            {
                // This sorts the caller's list in place. Sorting is also what lets each number
                // only ever extend the last range.
                items.Sort();
                foreach (var item in items.Distinct())
                {
                    bool contained = false;
                    foreach (var range in ranges)
                    {
                        // An end of 0 means "single number so far", so a range can never be
                        // recorded as ending at 0. For example, {5,6,7} becomes [5,6] and then
                        // [5,7].
                        if (item == range[0] + 1 && range[1] == 0 || item == range[1] + 1 && range[1] != 0)
                        {
                            range[1] = item;
                            contained = true;
                        }
                    }
                    if (!contained)
                    {
                        ranges.Add(new UInt32[] { (UInt32)item, (UInt32)0 });
                    }
                }



                foreach (var range in ranges)
                {
                    returnValue += range[0].ToString();
                    if (range[1] != 0)
                    {
                        returnValue += "-" + range[1].ToString();
                    }
                    // Every entry gets a trailing delimiter, so {1,2,3,7} gives "1-3;7;". Parse
                    // skips the empty last element.
                    returnValue += delimiter.ToString();


                }
            }
            else
            {
                returnValue = "";
            }

            return returnValue;
        }

        /// <summary>
        /// converts a string representation of a list of integer numbers to a List
        /// </summary>
        /// <param name="itemsString">the string representation</param>
        /// <param name="delimiter">the delimiter used</param>
        /// <returns>the number list</returns>
        public static List<UInt32> Parse(string itemsString, char delimiter = ';')
        {
            List<UInt32> returnValue = new List<UInt32>();
            // Null or empty input throws. So ToString's output for an empty or null list does not
            // parse back, and TryParse returns false for it.
            if (itemsString != null && itemsString != string.Empty)
            {
                string[] itemsStringElements = itemsString.Split(delimiter);
                foreach (var itemsStringElement in itemsStringElements)
                {
                    UInt32 item;
                    // Single numbers are tried first. Leading and trailing spaces are accepted,
                    // but a negative number such as "-5" falls into the range branch and throws.
                    if (UInt32.TryParse(itemsStringElement, out item))
                    {
                        if (!returnValue.Contains(item))
                        {
                            returnValue.Add(item);
                        }
                    }
                    else if (itemsStringElement.Contains('-'))
                    {
                        string[] rangeStrings = itemsStringElement.Split('-');
                        if (rangeStrings.Length == 2)
                        {
                            UInt32 start;
                            if (UInt32.TryParse(rangeStrings[0], out start))
                            {
                                UInt32 end;
                                if (UInt32.TryParse(rangeStrings[1], out end))
                                {

                                    // The start must be strictly less than the end, so "3-3" and
                                    // "5-2" both throw.
                                    if (start < end)
                                    {
                                        // The bounds go through int, so a bound above
                                        // Int32.MaxValue throws OverflowException. For example,
                                        // "2-5" becomes Range(2, 4), which yields 2, 3, 4, 5.
                                        // Duplicates are removed only at the end.
                                        returnValue.AddRange((from x in Enumerable.Range(Convert.ToInt32(start), Convert.ToInt32(end - start + 1)) select Convert.ToUInt32(x)));
                                    }
                                    else
                                    {
                                        //ERROR
                                        throw new Exception("Parse NumberRangeString failed: " + itemsString);
                                    }

                                }
                                else
                                {
                                    //ERROR
                                    throw new Exception("Parse NumberRangeString failed: " + itemsString);

                                }
                            }
                            else
                            {
                                //ERROR
                                throw new Exception("Parse NumberRangeString failed: " + itemsString);

                            }
                        }
                        else
                        {
                            //ERROR
                            throw new Exception("Parse NumberRangeString failed: " + itemsString);

                        }

                    }
                    else if (itemsStringElement != string.Empty)
                    {
                        //ERROR
                        throw new Exception("Parse NumberRangeString failed: " + itemsString);

                    }
                }
            }
            else
            {
                //ERROR
                throw new Exception("Parse NumberRangeString failed: " + itemsString);

            }
            //distinct
            return returnValue.Distinct().ToList<UInt32>();
        }

        /// <summary>
        /// converts a string representation of a list of integer numbers to a List
        /// </summary>
        /// <param name="itemsString">the string representation</param>
        /// <param name="items">the number list</param>
        /// <param name="delimiter">the delimiter used</param>
        /// <returns>success</returns>
        public static bool TryParse(string itemsString, out List<UInt32> items, char delimiter = ';')
        {
            try
            {
                items = Parse(itemsString, delimiter);
                return true;
            }
            catch (Exception)
            {
                // items is never null, even on failure.
                items = new List<UInt32>();
                return false;
            }

        }

        /// <summary>
        /// returns the total number of items represented by the string representation
        /// </summary>
        /// <param name="itemsString">the string representation</param>
        /// <param name="delimiter">the delimiter used</param>
        /// <returns>the number of items</returns>
        public static Int32 GetNumberOfItems(string itemsString, char delimiter = ';')
        {
            try
            {
                List<UInt32> items = Parse(itemsString, delimiter);
                return items.Count;
            }
            catch (Exception)
            {
                // A result of 0 can mean invalid input or a string with only delimiters, such as
                // ";".
                return 0;
            }
        }
    }
}
