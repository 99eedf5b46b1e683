/*
 * Holds one rich-text formatting description as two parallel lists of 16-bit indexes, named as
 * character and font positions, filled by code outside this class.
 */
using System;
using System.Collections.Generic;

namespace WebControlCS.ExcelReader.FileFormat
{
    public class RichTextMyFormat
    {
        public List<UInt16> CharIndexes;
        public List<UInt16> FontIndexes;

        public RichTextMyFormat()
        {
            CharIndexes = new List<UInt16>();
            FontIndexes = new List<UInt16>();
        }

        /// <summary>
        /// Pre-sizes both lists' capacity for the expected run count; they still start empty.
        /// </summary>
        public RichTextMyFormat(int numberOfFormattingRuns)
        {
            CharIndexes = new List<UInt16>(numberOfFormattingRuns);
            FontIndexes = new List<UInt16>(numberOfFormattingRuns);
        }
    }
}
