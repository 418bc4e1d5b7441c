/*
 * Turns the trimmed cell text that BaseData pulls from the XML into numbers. The scalar getters
 * call _GetData and parse the text with the invariant culture and NumberStyles.Any. The array
 * getters allocate string and result arrays of destSize, let _GetArrayData fill the strings, then
 * parse each entry. An empty or whitespace-only cell yields 0, while a missing tag or an
 * unparsable value throws.
 */
using System;
using System.Globalization;

namespace SynoVio.Table
{
    /// <summary>
    /// OBJセル構造.
    /// </summary>
    public class DDataRow : BaseData
    {
        //--------------------------------------------------
        /// <summary>
        /// fload取得.
        /// </summary>
        /// <param name="fValue">取得値</param>
        /// <param name="name">タグの名前</param>
        //--------------------------------------------------
        public void GetData( out float fValue , string name )
        {
            // Preset so the out value is 0 when the cell text is empty.
            fValue = 0.0f;
            //Calculate the number.
            string dataStr = "";
            // Throws InvalidOperationException when the tag is absent; _GetData has already
            // trimmed the text, so a blank cell arrives as an empty string.
            _GetData( out dataStr , name );
            dataStr.Trim();
            if( dataStr.Length > 0)
            {
                // Parsing uses the invariant culture, so the table's dot decimals read the same on
                // every device. NumberStyles.Any also accepts currency symbols, exponents and
                // parentheses.
                fValue = float.Parse(dataStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        //--------------------------------------------------
        /// <summary>
        /// int取得.
        /// </summary>
        /// <param name="nValue">取得値</param>
        /// <param name="name">タグの名前</param>
        //--------------------------------------------------
        public void GetData(  out int nValue , string name )
        {
            nValue = 0;
            //Calculate the number.
            string dataStr = "";
            _GetData( out dataStr , name );
            if( dataStr.Length > 0)
            {
                // With NumberStyles.Any and the invariant culture, "1,000" reads as 1000 and
                // "3.00" as 3, while "3.5" or a value beyond the int range throws
                // OverflowException.
                nValue = Int32.Parse(dataStr, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                nValue = 0;
            }
        }
        //--------------------------------------------------
        /// <summary>
        /// 浮動小数点取得（配列）.
        /// </summary>
        /// <param name="fValue">取得値</param>
        /// <param name="destSize">大きさ</param>
        /// <param name="name">タグの名前</param>
        //--------------------------------------------------
        public void GetArrayData( out float[] fValue , int destSize , string name )
        {
            //Acquisition string
            string[] dataStr = new String[destSize];
            // A negative destSize throws as soon as the arrays are allocated, and destSize 0
            // always throws inside _GetArrayData, which demands at least one child tag and exactly
            // destSize of them.
            fValue = new float[destSize];
            _GetArrayData( dataStr , destSize , name );
            for (int index = 0; index < destSize; index++)
            {
                dataStr[index].Trim();
                // _GetArrayData has already trimmed each entry, so a blank value tag becomes 0
                // rather than a parse error.
                if( dataStr[index].Length > 0)
                {
                    fValue[index] = float.Parse(dataStr[index], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    fValue[index] = 0;
                }
            }
        }
        //--------------------------------------------------
        /// <summary>
        /// int取得（配列）.
        /// </summary>
        /// <param name="nValue">取得値</param>
        /// <param name="destSize">大きさ</param>
        /// <param name="name">タグの名前</param>
        //--------------------------------------------------
        public void GetArrayData(  out int[] nValue , int destSize , string name )
        {
            //Acquisition string
            string[] dataStr = new String[destSize];
            nValue = new int[destSize];
            // Same exact-count rule as the float overload: with destSize 3 the tag must hold
            // exactly three value children.
            _GetArrayData( dataStr , destSize , name );
            for (int index = 0; index < destSize; index++)
            {
                dataStr[index].Trim();
                if( dataStr[index].Length > 0)
                {
                    // Follows the scalar int rules, so "2.0" becomes 2 while "2.5" throws.
                    nValue[index] = Int32.Parse(dataStr[index], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    nValue[index] = 0;
                }
            }
        }

    }
}
