/*
 * Turns elements of a WordprocessingML-style XML document into the shared RTF reading state in a
 * tc.ClsRtf: font-table entries, placed pictures, buffered text runs, paragraph and section
 * borders, table-style items and theme typefaces. Every method reads or writes the group record at
 * rtf.GroupLevel, so each one acts on whatever group is current when it is called.
 * ReadXmlFontTable fills rtf.font, which SetXmlGroupFontProps later searches by typeface name to
 * give the group its charset and family. The three SetXmlTableStyle methods copy one way or the
 * other between a style item and the current group, depending on ToGroup. The ReAlloc overloads
 * grow the arrays that are tracked by Total/Max counter pairs.
 */
namespace SELVELOR
{
	using System;

	partial class CXml : COp
	{
		/// <summary>
		/// Extract font information from table definition
		/// </summary>
		///
		/// <param name="rtf">RTF file information</param>
		/// <param name="begin">group open or closed</param>
		/// <param name="ele">xml element</param>
		/// <param name="EleLen">length of xml element</param>
		///
		/// <returns>TRUE if readed font table</returns>
		internal bool ReadXmlFontTable(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
		{
			string name;
			tc.StrRtfGroup[] groups = rtf.group;
			int groupLevel = (int)(rtf.GroupLevel);
			tc.StrRtfFont font;

			// A w:font element is handled on both its opening and its closing event; the child
			// elements between them are recognised only while bit 32 of the group's XmgFlags is
			// set.
			if (XmlCmp(ele, EleLen, "w:font"))
			{
				if (begin)
				{
					// On the first font the table is created with 20 usable entries. TotalRtfFonts
					// is reset only here, so entries read earlier are never discarded by later
					// fonts.
					if (rtf.MaxRtfFonts == 0)
					{
						rtf.MaxRtfFonts = (int)20;
						{
							// The array gets one slot more than MaxRtfFonts, so the first
							// allocation holds 21 entries, indices 0 to 20.
							rtf.font = new tc.StrRtfFont[rtf.MaxRtfFonts + 1];
						}

						rtf.TotalRtfFonts = (int)0;
					}
					else if ((int)rtf.TotalRtfFonts >= (int)rtf.MaxRtfFonts)
					{
						// The array grows in steps of 20 once the count reaches the limit, and
						// ReAlloc keeps the existing entries. For example, Total 20 and Max 20
						// become Max 40 with 41 slots.
						rtf.MaxRtfFonts += (int)20;
						{
							rtf.font = ReAlloc(rtf.font, (int)(rtf.MaxRtfFonts + 1));
						}
					}

					// The entry at index TotalRtfFonts is filled in place. The counter moves on
					// only when the element closes, so every child element writes into this same
					// slot.
					if (XmlAttrib(rtf, "name", out name))
					{
						rtf.font[(int)(rtf.TotalRtfFonts)].name = name;
					}

					/* xmg flags */
					ref tc.StrRtfGroup temp_ref2 = ref groups[(int)(groupLevel)];
					// Bit 32 marks the group as being inside a font definition; the else-if branch
					// below depends on it.
					temp_ref2.XmgFlags = (uint)((int)temp_ref2.XmgFlags | (int)32);
				}
				else
				{
					// Closing tag: the entry that was built is finished, stored and counted.
					font = rtf.font[(int)(rtf.TotalRtfFonts)];
					// For the two typeface names tested here, a declared charset 2 is replaced by
					// 0 before the entry is committed; any other name keeps its charset.
					if (font.CharSet == 2)
					{
						if (strcmpi(font.name, "Arial") == 0)
						{
							font.CharSet = (int)0;
						}
						else if (strcmpi(font.name, "Times New Roman") == 0)
						{
							font.CharSet = (int)0;
						}
					}

					// The entry is read into a local and written back to the same index, so the
					// changes reach the array whatever the element type is.
					rtf.font[(int)(rtf.TotalRtfFonts)] = font;
					// Incrementing the counter commits the entry. A font whose closing event never
					// arrives is never counted, and its slot is reused by the next font.
					rtf.TotalRtfFonts++;
					// Clearing bit 32 stops w:charset or w:family elements outside this font from
					// being written into the next, still empty slot.
					tc.ResetUintFlag(ref groups[(int)(groupLevel)].XmgFlags, 32);
				}
			}
			else if (True((int)groups[(int)(groupLevel)].XmgFlags & 32))
			{
				// Child elements of an open font change the uncommitted entry at TotalRtfFonts.
				// Only opening events carry attributes worth reading.
				font = rtf.font[(int)(rtf.TotalRtfFonts)];
				if (XmlCmp(ele, EleLen, "w:charset") && begin)
				{
					if (XmlAttrib(rtf, "val", out name))
					{
						// The charset value is passed through HexToDec before it is stored.
						font.CharSet = (int)HexToDec(name);
					}
				}
				else if (XmlCmp(ele, EleLen, "w:family") && begin)
				{
					if (XmlAttrib(rtf, "val", out name))
					{
						font.family = name;
						if (strcmpi(font.family, "Decorative") == 0)
						{
							// The family name "Decorative" is stored in its short form "decor";
							// every other family name is kept as read.
							font.family = "decor";
						}
					}
				}

				rtf.font[(int)(rtf.TotalRtfFonts)] = font;
			}

			// Always true; an element that is neither a font nor inside one is ignored.
			return true;
		}

		#region ReAlloc xml
		/// <summary>
		/// Returns a new array of exactly count elements holding the first min(count, old length)
		/// entries, with the rest defaulted. A null input gives a fresh array, and a smaller count
		/// truncates.
		/// </summary>
		internal tc.StrTableStyle[] ReAlloc(tc.StrTableStyle[] OldObj, int count)
		{
			tc.StrTableStyle[] NewObj = new tc.StrTableStyle[count];
			if (OldObj != null)
			{
				// Both bounds are checked, so growing (e.g. 21 to 41) copies 21 entries and
				// shrinking copies only count entries.
				for (int i = 0; i < count && i < OldObj.Length; i++)
				{
					NewObj[i] = OldObj[i];
				}
			}

			return NewObj;
		}

		/// <summary>
		/// Same copy rule as the StrTableStyle overload, for the XML font array.
		/// </summary>
		internal tc.StrXmlFont[] ReAlloc(tc.StrXmlFont[] OldObj, int count)
		{
			tc.StrXmlFont[] NewObj = new tc.StrXmlFont[count];
			if (OldObj != null)
			{
				for (int i = 0; i < count && i < OldObj.Length; i++)
				{
					NewObj[i] = OldObj[i];
				}
			}

			return NewObj;
		}

		/// <summary>
		/// Same copy rule, for the relationship array.
		/// </summary>
		internal tc.StrXmlRels[] ReAlloc(tc.StrXmlRels[] OldObj, int count)
		{
			tc.StrXmlRels[] NewObj = new tc.StrXmlRels[count];
			if (OldObj != null)
			{
				for (int i = 0; i < count && i < OldObj.Length; i++)
				{
					NewObj[i] = OldObj[i];
				}
			}

			return NewObj;
		}

		/// <summary>
		/// Same copy rule, for the script array.
		/// </summary>
		internal tc.StrXmlScript[] ReAlloc(tc.StrXmlScript[] OldObj, int count)
		{
			tc.StrXmlScript[] NewObj = new tc.StrXmlScript[count];
			if (OldObj != null)
			{
				for (int i = 0; i < count && i < OldObj.Length; i++)
				{
					NewObj[i] = OldObj[i];
				}
			}

			return NewObj;
		}

		/// <summary>
		/// Same copy rule, for the shape-id array that SendXmlPicture grows.
		/// </summary>
		internal tc.StrXmlShapeId[] ReAlloc(tc.StrXmlShapeId[] OldObj, int count)
		{
			tc.StrXmlShapeId[] NewObj = new tc.StrXmlShapeId[count];
			if (OldObj != null)
			{
				for (int i = 0; i < count && i < OldObj.Length; i++)
				{
					NewObj[i] = OldObj[i];
				}
			}

			return NewObj;
		}

		/// <summary>
		/// Same copy rule, for the XML style array.
		/// </summary>
		internal tc.StrXmlStyle[] ReAlloc(tc.StrXmlStyle[] OldObj, int count)
		{
			tc.StrXmlStyle[] NewObj = new tc.StrXmlStyle[count];
			if (OldObj != null)
			{
				for (int i = 0; i < count && i < OldObj.Length; i++)
				{
					NewObj[i] = OldObj[i];
				}
			}

			return NewObj;
		}
		#endregion

		/// <summary>
		///  Send the final binded picture
		/// </summary>
		///
		/// <param name="rtf">RTF file information</param>
		/// <param name="pic">Pic structure</param>
		///
		/// <returns>TRUE if send final binded picture</returns>
		internal bool SendXmlPicture(tc.ClsRtf rtf, ref tc.StrRtfPict pic)
		{
			tc.StrRtfGroup[] groups = rtf.group;
			int groupLevel = (int)(rtf.GroupLevel);
            // The empty object record is passed on to ImportRtfData, which takes a picture and an
            // object together.
            tc.StrRtfObject obj = new tc.StrRtfObject();            
			int PictId = pic.PictId;

			// A PictId of 0 or less means no picture slot was made, and the call does nothing
			// except return true.
			if (PictId > 0)
			{
				/* If not set then use formatting from text at same pos */
				e.TerFont[(int)(PictId)].offset = (int)(groups[(int)(groupLevel)].offset);
				// The picture takes the formatting of the text at the same position: group offset
				// and AuxId, and the group style with bit 0x80 added.
				e.TerFont[(int)(PictId)].style = (uint)(0x00000080L | (long)groups[(int)(groupLevel)].style);
				e.TerFont[(int)(PictId)].AuxId = (int)(groups[(int)(groupLevel)].AuxId);
				e.TerFont[(int)(PictId)].PictAlign = (int)(pic.align);
				e.TerFont[(int)(PictId)].offset = (int)(groups[(int)(groupLevel)].offset);
                // When the picture sets no alignment but the group style has bit 32, alignment 1
                // is used instead.
                if (e.TerFont[(int)(PictId)].PictAlign == 0 && True((int)groups[(int)(groupLevel)].style & 32))
				{
					e.TerFont[(int)(PictId)].PictAlign = (int)(1);
				}

				// The field id and the current rtf.FieldCode are copied only when the group is
				// inside a field, i.e. FieldId is non-zero.
				if (True((int)groups[(int)(groupLevel)].FieldId))
				{
					e.TerFont[(int)(PictId)].FieldId = (ushort)(groups[(int)(groupLevel)].FieldId);
					e.TerFont[(int)(PictId)].FieldCode = rtf.FieldCode;
                }

                // The target size comes from the XML shape, not from the picture's own data.
                int pgwGoalXTwips = groups[(int)(groupLevel)].XmlShape.width;
				int pghGoalYTwips = groups[(int)(groupLevel)].XmlShape.height;

				// The original size is captured only while it is still zero, so a second call on
				// the same picture keeps the first native size as the crop base.
				if (e.TerFont[(int)(PictId)].OrigPictWidth == 0)
				{
					e.TerFont[(int)(PictId)].OrigPictWidth = (int)(
                        e.TerFont[(int)(PictId)].PictWidth);
				}
                  				
                if (e.TerFont[(int)(PictId)].OrigPictHeight == 0)
				{
					e.TerFont[(int)(PictId)].OrigPictHeight = (int)(
                        e.TerFont[(int)(PictId)].PictHeight);
				}

				int PictWidth = (int)(e.TerFont[(int)(PictId)].OrigPictWidth);
				int PictHeight = (int)(e.TerFont[(int)(PictId)].OrigPictHeight);

				// Crops are taken from the original size. If MulDiv returns a*b/c, a crop value of
				// 10000 on a width of 2000 gives 2000*10000/100/1000 = 200, so the shape's crop
				// values are fractions of 100000.
				e.TerFont[(int)(PictId)].CropLeft = MulDiv(PictWidth, groups[(int)(groupLevel)].XmlShape.pic.CropLeft, 100) / 1000;

				e.TerFont[(int)(PictId)].CropRight = MulDiv(PictWidth, groups[(int)(groupLevel)].XmlShape.pic.CropRight, 100) / 1000;

				e.TerFont[(int)(PictId)].CropTop = MulDiv(PictHeight, groups[(int)(groupLevel)].XmlShape.pic.CropTop, 100) / 1000;

				e.TerFont[(int)(PictId)].CropBot = MulDiv(PictHeight, groups[(int)(groupLevel)].XmlShape.pic.CropBot, 100) / 1000;
					         
                // The shape size is written both to the font slot and, through the ref parameter,
                // back into the caller's pic.
                e.TerFont[(int)(PictId)].PictWidth = (int)(pic.width = pgwGoalXTwips);

				e.TerFont[(int)(PictId)].PictHeight = (int)(pic.height = pghGoalYTwips);

                // SetPictSize takes the height before the width, each converted from twips to
                // screen units on its own axis; the print size is then derived from it.
                SetPictSize(PictId
                    , TwipsToScrY((int)(e.TerFont[(int)(PictId)].PictHeight))
                    , TwipsToScrX((int)(e.TerFont[(int)(PictId)].PictWidth))
                    , true);
                
                XlateSizeForPrt(PictId);

				// Watermark shapes are sized and registered, but ImportRtfData is not called for
				// them.
				if (!groups[(int)(groupLevel)].XmlShape.IsWatermark)
				{
					ImportRtfData(6, ref rtf.group[(int)rtf.GroupLevel], null, pic, obj);
				}

				// For every shape type except 202, the shape is tied to the current text line as
				// both its first and last line.
				if (groups[(int)(groupLevel)].XmlShape.ShapeType != 202)
				{
					groups[(int)(groupLevel)].XmlShape.FirstLine = groups[(int)(groupLevel)].XmlShape.LastLine = (int)(rtf.TextLine);
				}

				// Shapes with an id are recorded as id-to-PictId pairs, so that other elements can
				// find the picture by its XML shape id.
				if (groups[(int)(groupLevel)].XmlShape.ShapeId.Length > 0)
				{
					// The growth rule is total + total/4 + 10, plus one spare slot. From 0 entries
					// this gives 10 (11 slots); from 40 it gives 60 (61 slots).
					if ((int)(rtf.TotalXmlShapeIds + 1) > (int)rtf.MaxXmlShapeIds)
					{
						rtf.MaxXmlShapeIds = (int)(
                            rtf.TotalXmlShapeIds + (rtf.TotalXmlShapeIds / 4) + 10);
						if (rtf.shape == null)
						{
							rtf.shape = new tc.StrXmlShapeId[rtf.MaxXmlShapeIds + 1];
						}
						else
						{
							rtf.shape = ReAlloc(rtf.shape,
                                (int)(rtf.MaxXmlShapeIds + 1));
						}
					}

					rtf.shape[(int)(rtf.TotalXmlShapeIds)].ShapeId = groups[(int)(groupLevel)].XmlShape.ShapeId;
					rtf.shape[(int)(rtf.TotalXmlShapeIds)].PictId = (int)(PictId);
					rtf.TotalXmlShapeIds++;
				}
			}

			return true;
		}

		/// <summary>
		///  Send text marked with widetext parameter
		/// </summary>
		///
		/// <param name="rtf">RTF file information</param>
		/// <param name="text">text to send</param>
		///
		/// <returns>TRUE if send text marked with widetext parameter</returns>
		internal bool SendXmlWideText(tc.ClsRtf rtf, string text)
		{
			// The 80-character limit is checked only on entry. If that flush fails, the text is
			// dropped and false is returned.
			if (rtf.OutBufLen + text.Length > 80)
			{
				if (!SendRtfText(rtf))
				{
					return false;
				}
			}

			int i;
			bool high, low;
			
			int len = text.Length;
			char[] bytes = text.ToCharArray();
			
			/* check if string contains both wide and non-wide characters */
			high = low = true;
			for (i = 0; i < len; ++i)
			{
				if (bytes[i] >= 128)
				{
					low = false;
				}
				else
				{
					high = false;
				}

				if (!low && !high)
				{
					break;
				}
			}

			// Despite its name, CurTextIsWide is true when the buffer is empty or ends with a char
			// below 128, matching the test on NextTextIsWide below.
			bool CurTextIsWide = true;
			if ((int)(rtf.OutBufLen) > 0 && (bool)(rtf.OutBuf[(int)(rtf.OutBufLen - 1)] >= 128))
			{
				CurTextIsWide = false;
			}

			// A run of one kind is flushed first when the buffer ends with the other kind. For
			// example, the buffer "é" plus the text "ab" sends "é", then buffers "ab".
			if (low && CurTextIsWide == false)
			{
				SendRtfText(rtf);
			}
			else if (high && CurTextIsWide)
			{
				// Here the buffer may be empty, in which case SendRtfText is called with nothing
				// pending.
				SendRtfText(rtf);
			}
			/* no conversion necessary, just do an efficient string
			 * concatenation */
			if (low || high)
			{
				rtf.OutBuf = rtf.OutBuf + text;
				rtf.OutBufLen += (int)text.Length;
				return true;
			}

			// Mixed text: the current class is worked out again from the buffer's last char,
			// because a flush above may have changed it.
			CurTextIsWide = true;
			if ((int)(rtf.OutBufLen) > 0 && (bool)(rtf.OutBuf[(int)(rtf.OutBufLen - 1)] >= 128))
			{
				CurTextIsWide = false;
			}
			
			// A flush happens at every change of class while the buffer holds text. Starting from
			// an empty buffer, "aéb" sends "a", then "é", and leaves "b" buffered.
			for (i = 0; i < len; ++i)
			{
				bool NextTextIsWide = (bool)(bytes[(int)(i)] < 128);

				if (NextTextIsWide != CurTextIsWide)
				{
					if ((int)(rtf.OutBufLen) > 0)
					{
						SendRtfText(rtf);
					}

					CurTextIsWide = NextTextIsWide;
				}
				rtf.OutBuf = rtf.OutBuf + bytes[i];
				rtf.OutBufLen += (int)1;
			}

			return true;
		}

		/// <summary>
		///  Set font info in group
		/// </summary>
		///
		/// <param name="rtf">RTF file information</param>
		///
		/// <returns>TRUE if set font into</returns>
		internal bool SetXmlGroupFontProps(tc.ClsRtf rtf)
		{
			// groups refers to the same array as rtf.group, so writing through either name changes
			// the same record.
			tc.StrRtfGroup[] groups = rtf.group;

			int groupLevel = (int)(rtf.GroupLevel);
			int Index;

			// Searches the font table for the main typeface (name comparison via strcmpi); the
			// first matching entry supplies both charset and family, so a duplicate name later in
			// the table is never used.
			for (Index = 0; Index < (int)rtf.TotalRtfFonts; Index++)
			{
				if (strcmpi(groups[(int)(groupLevel)].TypeFace, rtf.font[(int)(Index)].name) == 0)
				{
					groups[(int)(groupLevel)].CharSet = (int)(rtf.font[(int)(Index)].CharSet);
					groups[(int)(groupLevel)].FontFamily = rtf.font[(int)(Index)].family;
					break;
				}
			}

			// The loop ends with Index equal to TotalRtfFonts only when nothing matched; this
			// includes an empty table, where both are 0.
			if (Index == (int)(rtf.TotalRtfFonts)) /* didn't find it in font table */
			{
				// For the two typeface names tested here, a missing table entry still gives
				// charset 2. Any other unknown typeface keeps its group charset and family
				// unchanged.
				if (strcmpi(groups[(int)(groupLevel)].TypeFace, "Wingdings") == 0)
				{
					rtf.group[(int)(groupLevel)].CharSet = (int)2;
				}
				else if (strcmpi(groups[(int)(groupLevel)].TypeFace, "Monotype Sorts") == 0)
				{
					rtf.group[(int)(groupLevel)].CharSet = (int)2;
				}
			}

			// The same lookup and fallback are repeated for the DB typeface, which has its own
			// charset and family fields.
			for (Index = 0; Index < (int)rtf.TotalRtfFonts; Index++)
			{
				if (strcmpi(groups[(int)(groupLevel)].TypeFaceDB, rtf.font[(int)(Index)].name) == 0)
				{
					groups[(int)(groupLevel)].CharSetDB = (int)(rtf.font[(int)(Index)].CharSet);
					groups[(int)(groupLevel)].FontFamilyDB = rtf.font[(int)(Index)].family;
					break;
				}
			}

			if (Index == (int)(rtf.TotalRtfFonts)) /* didn't find it in font table */
			{
				if (strcmpi(groups[(int)(groupLevel)].TypeFaceDB, "Wingdings") == 0)
				{
					rtf.group[(int)(groupLevel)].CharSetDB = (int)2;
				}
				else if (strcmpi(groups[(int)(groupLevel)].TypeFaceDB, "Monotype Sorts") == 0)
				{
					rtf.group[(int)(groupLevel)].CharSetDB = (int)2;
				}
			}

			// The same lookup and fallback for the Hi typeface.
			for (Index = 0; Index < (int)rtf.TotalRtfFonts; Index++)
			{
				if (strcmpi(groups[(int)(groupLevel)].TypeFaceHi, rtf.font[(int)(Index)].name) == 0)
				{
					groups[(int)(groupLevel)].CharSetHi = (int)(rtf.font[(int)(Index)].CharSet);
					groups[(int)(groupLevel)].FontFamilyHi = rtf.font[(int)(Index)].family;
					break;
				}
			}

			if (Index == (int)(rtf.TotalRtfFonts)) /* didn't find it in font table */
			{
				if (strcmpi(groups[(int)(groupLevel)].TypeFaceHi, "Wingdings") == 0)
				{
					rtf.group[(int)(groupLevel)].CharSetHi = (int)2;
				}
				else if (strcmpi(groups[(int)(groupLevel)].TypeFaceHi, "Monotype Sorts") == 0)
				{
					rtf.group[(int)(groupLevel)].CharSetHi = (int)2;
				}
			}

			// The same lookup and fallback for the Cs typeface.
			for (Index = 0; Index < (int)rtf.TotalRtfFonts; Index++)
			{
				if (strcmpi(groups[(int)(groupLevel)].TypeFaceCs, rtf.font[(int)(Index)].name) == 0)
				{
					groups[(int)(groupLevel)].CharSetCs = (int)(rtf.font[(int)(Index)].CharSet);
					groups[(int)(groupLevel)].FontFamilyCs = rtf.font[(int)(Index)].family;
					break;
				}
			}

			if (Index == (int)(rtf.TotalRtfFonts)) /* didn't find it in font table */
			{
				if (strcmpi(groups[(int)(groupLevel)].TypeFaceCs, "Wingdings") == 0)
				{
					rtf.group[(int)(groupLevel)].CharSetCs = (int)2;
				}
				else if (strcmpi(groups[(int)(groupLevel)].TypeFaceCs, "Monotype Sorts") == 0)
				{
					rtf.group[(int)(groupLevel)].CharSetCs = (int)2;
				}
			}

			/* do this here, so it can handle \lang8255\ansicpg0\tag1033 */
			if (rtf.group[(int)(groupLevel)].CharSet > 2 &&
				rtf.group[(int)(groupLevel)].lang == LANG_es_ES)
			{
				rtf.group[(int)(groupLevel)].CharSet = (int)0;
			}

			return true;
		}

		/// <summary>
		/// Set border in paragraph
		/// </summary>
		///
		/// <param name="rtf">RTF file information</param>
		/// <param name="BorderFlag">border id</param>
		/// <param name="BorderIndex">border index</param>
		///
		/// <returns>TRUE if set border in paragraph</returns>
		internal bool SetXmlParaBorder(tc.ClsRtf rtf, int BorderFlag, int BorderIndex)
		{
			string val;
			tc.StrRtfGroup[] groups = rtf.group;
			int groupLevel = (int)(rtf.GroupLevel);

			// Only "single", "double" and "thick" set bits: BorderFlag alone, BorderFlag|256, or
			// BorderFlag|512. Bits are only added, never cleared, so repeated borders build up.
			if (XmlAttrib(rtf, "val", out val))
			{
				if (strcmpi(val, "single") == 0)
				{
					ref tc.StrRtfGroup temp_ref2 = ref groups[(int)(groupLevel)];
					temp_ref2.flags = (uint)((int)temp_ref2.flags | BorderFlag);
				}
				else if (strcmpi(val, "double") == 0)
				{
					ref tc.StrRtfGroup temp_ref3 = ref groups[(int)(groupLevel)];
					temp_ref3.flags = (uint)((int)temp_ref3.flags | (BorderFlag | 256));
				}
				else if (strcmpi(val, "thick") == 0)
				{
					ref tc.StrRtfGroup temp_ref4 = ref groups[(int)(groupLevel)];
					temp_ref4.flags = (uint)((int)temp_ref4.flags | (BorderFlag | 512));
				}
			}

			if (XmlAttrib(rtf, "color", out val))
			{
				// A colour that cannot be read falls back to tc.CLR_AUTO, the default passed to
				// GetXmlHexColor.
				groups[(int)(groupLevel)].ParaBorderColor = (
                        GetXmlHexColor(rtf, val, tc.CLR_AUTO));
			}

			if (XmlAttrib(rtf, "space", out val))
			{
				// Space is read in points and stored as twips (×20), so "4" gives 80. BorderMargin
				// is shared by all sides and keeps the last value set, while BorderSpace keeps one
				// value per side.
				groups[(int)(groupLevel)].BorderMargin = (int)(ToInt(val) * 20);
				groups[(int)(groupLevel)].BorderSpace[BorderIndex] = (int)(
                    groups[(int)(groupLevel)].BorderMargin);
			}

			return true;
		}

		/// <summary>
		/// Set border in section
		/// </summary>
		///
		/// <param name="rtf">RTF file information</param>
		/// <param name="BorderIndex">border index</param>
		///
		/// <returns>TRUE if set border in section</returns>
		internal bool SetXmlSectBorder(tc.ClsRtf rtf, int BorderIndex)
		{
			tc.StrRtfGroup[] groups = rtf.group;

			int groupLevel = (int)(rtf.GroupLevel);
			string val;

			// Index 0 to 3 (top, left, bottom, right) sets bits 1, 2, 4 or 8 of the section border
			// mask; these bits are only added.
			if (BorderIndex == 0) /*TOP*/
			{
				ref tc.StrSect temp_ref2 = ref rtf.sect;
				temp_ref2.border = (uint)((int)temp_ref2.border | 0x00000001);
			}
			else if (BorderIndex == 1) /*LEFT*/
			{
				ref tc.StrSect temp_ref3 = ref rtf.sect;
				temp_ref3.border = (uint)((int)temp_ref3.border | 0x00000002);
			}
			else if (BorderIndex == 2) /*BOT*/
			{
				ref tc.StrSect temp_ref4 = ref rtf.sect;
				temp_ref4.border = (uint)((int)temp_ref4.border | 0x00000004);
			}
			else if (BorderIndex == 3) /*RIGHT*/
			{
				ref tc.StrSect temp_ref5 = ref rtf.sect;
				temp_ref5.border = (uint)((int)temp_ref5.border | 0x00000008);
			}

			// The border style name is mapped to a type number. The double and thin/thick gap
			// names give 1, "triple" 2, "shadowedSquares" 3, the thickThinThick names 5 and the
			// thinThickThin names 7. "none" and "nil" give 8, and any other name gives 0. One type
			// is shared by all sides, so the last side read decides it.
			if (XmlAttrib(rtf, "val", out val))
			{
				if (strcmpi(val, "double") == 0)
				{
					rtf.sect.BorderType = (int)1;
				}
				else if (strcmpi(val, "thinThickSmallGap") == 0)
				{
					rtf.sect.BorderType = (int)1;
				}
				else if (strcmpi(val, "thinThickMediumGap") == 0)
				{
					rtf.sect.BorderType = (int)1;
				}
				else if (strcmpi(val, "thinThickLargeGap") == 0)
				{
					rtf.sect.BorderType = (int)1;
				}
				else if (strcmpi(val, "thickThinSmallGap") == 0)
				{
					rtf.sect.BorderType = (int)1;
				}
				else if (strcmpi(val, "thickThinMediumGap") == 0)
				{
					rtf.sect.BorderType = (int)1;
				}
				else if (strcmpi(val, "thickThinLargeGap") == 0)
				{
					rtf.sect.BorderType = (int)1;
				}
				else if (strcmpi(val, "shadowedSquares") == 0)
				{
					rtf.sect.BorderType = (int)3;
				}
				else if (strcmpi(val, "triple") == 0)
				{
					rtf.sect.BorderType = (int)2;
				}
				else if (strcmpi(val, "thickThinSmallGap") == 0)
				{
					rtf.sect.BorderType = (int)4;
				}
				else if (strcmpi(val, "thickThinMediumGap") == 0)
				{
					rtf.sect.BorderType = (int)4;
				}
				else if (strcmpi(val, "thickThinLargeGap") == 0)
				{
					rtf.sect.BorderType = (int)4;
				}
				else if (strcmpi(val, "thickThinThickSmallGap") == 0)
				{
					rtf.sect.BorderType = (int)5;
				}
				else if (strcmpi(val, "thickThinThickMediumGap") == 0)
				{
					rtf.sect.BorderType = (int)5;
				}
				else if (strcmpi(val, "thickThinThickLargeGap") == 0)
				{
					rtf.sect.BorderType = (int)5;
				}
				else if (strcmpi(val, "thinThickSmallGap") == 0)
				{
					rtf.sect.BorderType = (int)6;
				}
				else if (strcmpi(val, "thinThickMediumGap") == 0)
				{
					rtf.sect.BorderType = (int)6;
				}
				else if (strcmpi(val, "thinThickLargeGap") == 0)
				{
					rtf.sect.BorderType = (int)6;
				}
				else if (strcmpi(val, "thinThickThinSmallGap") == 0)
				{
					rtf.sect.BorderType = (int)7;
				}
				else if (strcmpi(val, "thinThickThinMediumGap") == 0)
				{
					rtf.sect.BorderType = (int)7;
				}
				else if (strcmpi(val, "thinThickThinLargeGap") == 0)
				{
					rtf.sect.BorderType = (int)7;
				}
				else if (strcmpi(val, "none") == 0)
				{
					rtf.sect.BorderType = (int)8;
				}
				else if (strcmpi(val, "nil") == 0)
				{
					rtf.sect.BorderType = (int)8;
				}
				else
				{
					rtf.sect.BorderType = (int)0;
				}
			}

			// As with paragraphs, an unreadable colour falls back to tc.CLR_AUTO, and one colour
			// is shared by all sides.
			if (XmlAttrib(rtf, "color", out val))
			{
				rtf.sect.BorderColor = (
                        GetXmlHexColor(rtf, val, tc.CLR_AUTO));
			}

			if (XmlAttrib(rtf, "sz", out val))
			{
				// sz is in eighths of a point and is turned into twips with integer arithmetic:
				// "12" gives 12*20/8 = 30, and "1" gives 2.
				rtf.sect.BorderWidth[BorderIndex] = (int)(ToInt(val) * 20 / 8);
			}

			if (XmlAttrib(rtf, "space", out val))
			{
				// Space is in points; "4" becomes 80 twips for this side only.
				rtf.sect.BorderSpace[BorderIndex] = (int)(ToInt(val) * 20);
			}

			return true;
		}

		/// <summary>
		/// Set properties table cell style
		/// </summary>
		///
		/// <param name="rtf">RTF file information</param>
		/// <param name="pItem">style item</param>
		/// <param name="ToGroup">set this TRUE to copy style item to current state</param>
		///
		/// <returns>TRUE if set cell properties</returns>
		internal bool SetXmlTableStyleCellProp(tc.ClsRtf rtf,
            ref tc.StrTableStyleItem pItem, bool ToGroup)
		{
			tc.StrRtfGroup[] groups = rtf.group;
			int groupLevel = (int)(rtf.GroupLevel);

			// When capturing from the group, the item takes the group's CellMask and is marked in
			// use. When applying, the item's own mask decides which properties are copied.
			if (!ToGroup)
			{
				pItem.InUse = true;
				pItem.CellMask = (uint)groups[(int)(groupLevel)].CellMask;
			}

			/* do clw */
			if (True((int)pItem.CellMask & 1)) /*tscCellX*/
			{
				if (ToGroup)
				{
					groups[(int)(groupLevel)].clwWidth = (int)(pItem.clwWidth);
					groups[(int)(groupLevel)].clftsWidth = (int)(pItem.clftsWidth);
				}
				else
				{
					pItem.clwWidth = (int)(groups[(int)(groupLevel)].clwWidth);
					pItem.clftsWidth = (int)(groups[(int)(groupLevel)].clftsWidth);
				}
			}

			/* do ColSpan */
			if (True((int)pItem.CellMask & 4))/*TSCellSpPr.ColSpan*/
			{
				if (ToGroup)
				{
					groups[(int)(groupLevel)].ColSpan =
                        (int)(pItem.TblCell.ColSpan);
				}
				else
				{
					pItem.TblCell.ColSpan = (int)(groups[(int)(groupLevel)].ColSpan);
				}
			}

			/* do table cell padding */
			if (True((int)pItem.CellMask & 512)) /* tscCellPad */
			{
				if (ToGroup)
				{
					groups[(int)(groupLevel)].ClTopPad =
                        (int)(pItem.TblCell.TopPad);
					groups[(int)(groupLevel)].ClBotPad =
                        (int)(pItem.TblCell.BotPad);
					groups[(int)(groupLevel)].ClLeftPad =
                        (int)(pItem.TblCell.LeftPad);
					groups[(int)(groupLevel)].ClRightPad =
                        (int)(pItem.TblCell.RightPad);
					groups[(int)(groupLevel)].ClPadFlags =
                        (int)(pItem.TblCell.ClPadFlags);
				}
				else
				{
					pItem.TblCell.TopPad = (int)(groups[(int)(groupLevel)].ClTopPad);
					pItem.TblCell.BotPad = (int)(groups[(int)(groupLevel)].ClBotPad);
					pItem.TblCell.LeftPad = (int)(groups[(int)(groupLevel)].ClLeftPad);
					pItem.TblCell.RightPad = (int)(groups[(int)(groupLevel)].ClRightPad);
					pItem.TblCell.ClPadFlags = (int)(groups[(int)(groupLevel)].ClPadFlags);
				}
			}

			/* do the 4 borders */
			if (True((int)pItem.CellMask & 8)) /*TSCellBrdr*/
			{
				// Sides 0 to 3 match the border bits 1, 2, 4 and 8; cell borders use slots 4 to 7
				// of the group's BorderWidth and BorderColor arrays.
				int cellValue = 0;
				
                for (int i = (int)0; i < (int)4; i++)
				{
					if (i == 0)
					{
						cellValue = (int)1;
					}
					else if (i == 1)
					{
						cellValue = (int)2;
					}
					else if (i == 2)
					{
						cellValue = (int)4;
					}
					else
					{
						cellValue = (int)8;
					}

					if (ToGroup)
					{
						ref tc.StrRtfGroup temp_ref2 = ref groups[(int)(groupLevel)];
						// The whole item border mask is ORed into the group on each pass, which is
						// harmless because OR repeats the same result. Width and colour are copied
						// only for sides whose bit is set.
						temp_ref2.CellBorder = (uint)((int)temp_ref2.CellBorder |
							(int)pItem.TblCell.border);

						if (True((int)pItem.TblCell.border & cellValue))
						{
							groups[(int)(groupLevel)].BorderWidth[4 + i] =
								(int)(pItem.TblCell.BorderWidth[i]);
							groups[(int)(groupLevel)].BorderColor[4 + i] =
								(pItem.TblCell.BorderColor[i]);
						}
					}
					else
					{
						// When capturing, all four sides are copied whatever the border mask says.
						pItem.TblCell.border = (int)groups[(int)(groupLevel)].CellBorder;
						pItem.TblCell.BorderWidth[i] =
							(int)(groups[(int)(groupLevel)].BorderWidth[4 + i]);
						pItem.TblCell.BorderColor[i] =
							(groups[(int)(groupLevel)].BorderColor[4 + i]);
					}
				}
			}

			/* do shading pattern */
			if (True((int)pItem.CellMask & 16))/*TSCellColor.Shading*/
			{
				if (ToGroup)
				{
					groups[(int)(groupLevel)].CellShading = (uint)(
                        pItem.TblCell.shading);
				}
				else
				{
					pItem.TblCell.shading = (int)groups[(int)(groupLevel)].CellShading;
				}
			}

			/* do back pattern */
			if (True((int)pItem.CellMask & 32))/*TSCellColor.PatBC*/
			{
				if (ToGroup)
				{
					groups[(int)(groupLevel)].CellPatBC = (
                        pItem.TblCell.BackColor);
				}
				else
				{
					pItem.TblCell.BackColor = groups[(int)(groupLevel)].CellPatBC;
				}
			}

			/* do TextAngle */
			if (True((int)pItem.CellMask & 64))
			{
				if (ToGroup)
				{
					groups[(int)(groupLevel)].TextAngle = (int)(pItem.TblCell.TextAngle);
				}
				else
				{
					pItem.TblCell.TextAngle = (int)(groups[(int)(groupLevel)].TextAngle);
				}
			}

			/* do AutoFit */
			if (True((int)pItem.CellMask & 128))/*TSCellPFlags.AutoFit*/
			{
				if (ToGroup)
				{
					// The target's bit 16 is cleared, then set from the source's bit 16. Because &
					// binds tighter than |, the expression is flags | (source & 16), so the result
					// equals the source bit.
					tc.ResetUintFlag(ref groups[(int)(groupLevel)].CellFlags, 16);

					ref tc.StrRtfGroup temp_ref3 = ref groups[(int)(groupLevel)];
					temp_ref3.CellFlags = (uint)((int)temp_ref3.CellFlags |
						(int)pItem.TblCell.flags & 16);
				}
				else
				{
					tc.ResetUintFlag(ref pItem.TblCell.flags, 16);

					ref tc.StrCell temp_ref4 = ref pItem.TblCell;
					temp_ref4.flags = (uint)((int)temp_ref4.flags |
						(int)groups[(int)(groupLevel)].CellFlags & 16);
				}
			}

			/* do NoWrap */
			if (True((int)pItem.CellMask & 256))/*tscNoWrap*/
			{
				if (ToGroup)
				{
					// Bit 4 follows the same clear-then-copy rule, so the group's bit ends up
					// equal to the item's bit.
					tc.ResetUintFlag(ref groups[(int)(groupLevel)].CellFlags, 4);

					ref tc.StrRtfGroup temp_ref5 = ref groups[(int)(groupLevel)];
					temp_ref5.CellFlags = (uint)((int)temp_ref5.CellFlags |
						(int)pItem.TblCell.flags & 4);
				}
				else
				{
					// In the capture direction the item's bit 4 is cleared and then made equal to
					// the group's bit.
					tc.ResetUintFlag(ref pItem.TblCell.flags, 4);

					ref tc.StrCell temp_ref6 = ref pItem.TblCell;
					temp_ref6.flags = (uint)((int)temp_ref6.flags |
						(int)groups[(int)(groupLevel)].CellFlags & 4);
				}
			}

			return true;
		}

		/// <summary>
		/// Set properties table character style
		/// </summary>
		///
		/// <param name="rtf">RTF file information</param>
		/// <param name="pItem">style item</param>
		/// <param name="ToGroup">set this TRUE to copy style item to current state</param>
		///
		/// <returns>TRUE if set CharStyle in section</returns>
		internal bool SetXmlTableStyleCharFmt(tc.ClsRtf rtf,
            ref tc.StrTableStyleItem pItem, bool ToGroup)
		{
			tc.StrRtfGroup[] groups = rtf.group;
			int groupLevel = (int)(rtf.GroupLevel);

			if (ToGroup)
			{
				/* Character format mask */
				if (True((int)pItem.CharMask & 8))
				{
					// Bit 8 of CharMask controls only the text colour; the other captured font
					// fields are not applied here.
					groups[(int)(groupLevel)].TextColor =
                        (pItem.TblFont.TextColor);
				}

				/* do style changes */
				if (True((int)pItem.StyleMask))
				{
					ref tc.StrRtfGroup temp_ref2 = ref groups[(int)(groupLevel)];
					temp_ref2.style = (uint)((int)temp_ref2.style |
						(int)(pItem.TblFont.style & pItem.StyleMask));

					ref tc.StrRtfGroup temp_ref3 = ref groups[(int)(groupLevel)];
					temp_ref3.StyleMask = (uint)((int)temp_ref3.StyleMask
                        | (int)pItem.StyleMask);
				}
			}
			else
			{
				// Capture takes every character field whatever the masks say; the masks are stored
				// so that a later apply can choose.
				pItem.InUse = true;
				pItem.CharMask = (uint)(groups[(int)(groupLevel)].CharMask);
				pItem.TblFont.TypeFace = groups[(int)(groupLevel)].TypeFace;
				// PointSize2 is multiplied by 20/2, so 24 becomes 240 twips.
				pItem.TblFont.TwipsSize =
                    (int)(groups[(int)(groupLevel)].PointSize2 * 20 / 2);
				pItem.TblFont.TextColor =
                    (groups[(int)(groupLevel)].TextColor);
				pItem.TblFont.TextBkColor =
                    (groups[(int)(groupLevel)].TextBkColor);
				pItem.TblFont.UlineColor =
                    (groups[(int)(groupLevel)].UlineColor);
                // Style bits outside FNOTENONE are left out of the stored style.
                pItem.TblFont.style = (uint)(groups[(int)(groupLevel)].style & FNOTENONE);
				pItem.TblFont.CharStyId = (int)(groups[(int)(groupLevel)].CharStyId);
				// The charset is narrowed to a byte, so values above 255 keep only their low 8
				// bits.
				pItem.TblFont.CharSet = (byte)(groups[(int)(groupLevel)].CharSet);
				pItem.TblFont.AuxId = (int)(groups[(int)(groupLevel)].AuxId);
				pItem.TblFont.lang = (int)(groups[(int)(groupLevel)].lang);
				pItem.TblFont.offset = (int)(groups[(int)(groupLevel)].offset);
				pItem.StyleMask = (int)(groups[(int)(groupLevel)].StyleMask);
			}

			return true;
		}

		/// <summary>
		/// Set properties table paragraph style
		/// </summary>
		///
		/// <param name="rtf">RTF file information</param>
		/// <param name="pItem">style item</param>
		/// <param name="ToGroup">set this TRUE to copy style item to current state</param>
		///
		/// <returns>TRUE if set ParaStyle in section</returns>
		internal bool SetXmlTableStyleParaProp(tc.ClsRtf rtf,
            ref tc.StrTableStyleItem pItem,	bool ToGroup)
		{
			tc.StrRtfGroup[] groups = rtf.group;
			int groupLevel = (int)(rtf.GroupLevel);

			if (ToGroup)
			{
				/* do indents */
				if (True((int)pItem.ParaMask & 8192))/*TSPAlign.Left*/
				{
					// The three indents have separate mask bits (8192, 262144, 524288), and each
					// is applied on its own.
					groups[(int)(groupLevel)].LeftIndent =
                        (int)(pItem.TblPara.LeftIndentTwips);
				}

				if (True((int)pItem.ParaMask & 262144))/*TSPAlign.Right*/
				{
					groups[(int)(groupLevel)].RightIndent =
                        (int)(pItem.TblPara.RightIndentTwips);
				}

				if (True((int)pItem.ParaMask & 524288))/*TSPAlign.First*/
				{
					groups[(int)(groupLevel)].FirstIndent =
                        (int)(pItem.TblPara.FirstIndentTwips);
				}

				/* do justification */
				if (True((int)pItem.ParaMask & 8)) /*TSPFlags.Justification*/
				{
					// 3075 is bits 1, 2, 1024 and 2048. They are all cleared in the group and then
					// taken from the item, so the group's justification bits end up equal to the
					// item's.
					uint ParaFlags = 3075;

					tc.ResetUintFlag(ref groups[(int)(groupLevel)].flags, (int)ParaFlags);

					ref tc.StrRtfGroup temp_ref2 = ref groups[(int)(groupLevel)];
					temp_ref2.flags = (uint)((int)temp_ref2.flags |
						(int)(pItem.TblPara.flags & ParaFlags)); 

				}

				/* do bidirectional */
				if (True((int)pItem.ParaMask & 131072))/*tspRtl*/
				{
					if (True((int)pItem.TblPara.flags & 1048576))
					{					
						ref tc.StrRtfGroup temp_ref3 = ref groups[(int)(groupLevel)];
						temp_ref3.flags = (uint)((int)temp_ref3.flags | 1048576);
					}
					else
					{
						tc.ResetUintFlag(ref groups[(int)(groupLevel)].flags, 1048576);
					}
				}

				/* no line numbers */
				if (True((int)pItem.ParaMask & 16))/*tspNoLineNumber*/
				{
					if (True((int)pItem.TblPara.flags & 16384))
					{
						ref tc.StrRtfGroup temp_ref4 = ref groups[(int)(groupLevel)];
						temp_ref4.flags = (uint)((int)
                            temp_ref4.flags | 16384);
					}
					else
					{
						tc.ResetUintFlag(
							ref groups[(int)(groupLevel)].flags, 16384);
					}
				}

				/* no word wrap */
				if (True((int)pItem.ParaMask & 32))/*tspNoWordWrap*/
				{
					if (True((int)pItem.TblPara.flags & 32768))
					{
						ref tc.StrRtfGroup temp_ref5 = ref groups[(int)(groupLevel)];
						temp_ref5.flags = (uint)((int)
                            temp_ref5.flags | 32768);
					}
					else
					{
                        tc.ResetUintFlag(
							ref groups[(int)(groupLevel)].flags, 32768);
					}
				}

				/* keep lines together (also true for tables) */
				if (True((int)pItem.ParaMask & 64))/*tspInTable*/
				{
					if (True((int)pItem.TblPara.pflags & 32))
					{
						ref tc.StrRtfGroup temp_ref6 = ref groups[(int)(groupLevel)];
						temp_ref6.pflags = (uint)((int)
                            temp_ref6.pflags | 32);
					}
					else
					{
						tc.ResetUintFlag(
                            ref groups[(int)(groupLevel)].pflags,
                            32);
					}
				}

				/* keep paragraphs together (also true for tables */
				if (True((int)pItem.ParaMask & 128))/*tspNoTblLineWrap*/
				{
					if (True((int)pItem.TblPara.pflags & 64))
					{
						ref tc.StrRtfGroup temp_ref7 = ref groups[(int)(groupLevel)];
						temp_ref7.pflags = (uint)((int)
                            temp_ref7.pflags | 64);
					}
					else
					{
						tc.ResetUintFlag(
                            ref groups[(int)(groupLevel)].pflags,
                            64);
					}
				}

				/* background pattern shading */
				if (True((int)pItem.ParaMask & 512))/*tspShading*/
				{
					groups[(int)(groupLevel)].ParShading =
                        (int)(pItem.TblPara.shading);
				}

				/* text flow direction */
				if (True((int)pItem.ParaMask & 65536))/*tspLayout*/
				{
					groups[(int)(groupLevel)].flow =
                        (int)(pItem.TblPara.flow);
				}

				/* do line spacing */
                if (True((int) pItem.ParaMask & 4096)) /*tspLineSpace*/
                {
                    groups[(int) (groupLevel)].SpaceBefore =
                        (int) (pItem.TblPara.SpaceBefore);

			        groups[(int)(groupLevel)].SpaceAfter =
                        (int)(pItem.TblPara.SpaceAfter);

			        groups[(int)(groupLevel)].SpaceBetween =
                        (int)(pItem.TblPara.SpaceBetween);

					groups[(int)(groupLevel)].LineSpacing =
                        (int)(pItem.TblPara.LineSpacing);

					uint ParaFlags = 4;

					tc.ResetUintFlag(ref groups[(int)(groupLevel)].flags, (int)ParaFlags);

					ref tc.StrRtfGroup temp_ref8 = ref groups[(int)(groupLevel)];
					temp_ref8.flags = (uint)((int)temp_ref8.flags |
						(int)(pItem.TblPara.flags & ParaFlags));
				}

				/* background paragraph color */
				if (True((int)pItem.ParaMask & 1024))/*tspBackColor*/
				{
					groups[(int)(groupLevel)].ParaBkColor =
                        (pItem.TblPara.BkColor);
				}

				/* do borders before changing indents */
				if (True((int)pItem.ParaMask & 256)) /*TSPFlags.Borders*/
				{
					// PARA_BOX bits are cleared and then copied from the item, replacing the
					// group's box borders rather than adding to them. The border colour travels
					// with them.
					tc.ResetUintFlag(ref groups[(int)(groupLevel)].flags, (int)PARA_BOX);

					ref tc.StrRtfGroup temp_ref9 = ref groups[(int)(groupLevel)];
					temp_ref9.flags = (uint)((int)temp_ref9.flags |
						(int)(pItem.TblPara.flags & PARA_BOX));

					groups[(int)(groupLevel)].ParaBorderColor =
                        (pItem.TblPara.BorderColor);
				}

				/* do tabstop definition */
				if (True((int)pItem.ParaMask & 2048))/*tspTab*/
				{
					// The group gets a Copy of the tab table entry, so later changes to the group
					// tabs do not alter e.TerTab. TabId must be a valid index into e.TerTab.
					int tabId = (int)(pItem.TblPara.TabId);
					{
						groups[(int)(groupLevel)].tab = e.TerTab[(int)(tabId)].Copy();
					}
				}

				/* do RTF/LS-ID */
				if (True((int)pItem.ParaMask & 1))/*TSPNumber.RTFLsId*/
				{
					groups[(int)(groupLevel)].RtfLs = (int)(pItem.RtfLs);
				}

				/* do level list */
				if (True((int)pItem.ParaMask & 2))/*TSPNumber.LevelList*/
				{
					groups[(int)(groupLevel)].ListLvl = (int)(pItem.lvl);
				}
			}
			else
			{
                // Capture records every paragraph field and takes ParaMask from the group, so the
                // later apply copies only what the group marked.
                pItem.InUse = true;
                pItem.ParaMask = (uint) (groups[(int) (groupLevel)].ParaMask);

				pItem.TblPara.LeftIndentTwips =
                    (int)(groups[(int)(groupLevel)].LeftIndent);

				pItem.TblPara.RightIndentTwips =
                    (int)(groups[(int)(groupLevel)].RightIndent);

				pItem.TblPara.FirstIndentTwips =
                    (int)(groups[(int)(groupLevel)].FirstIndent);

				pItem.TblPara.flags = (uint)(groups[(int)(groupLevel)].flags);

				pItem.TblPara.pflags = (uint)(groups[(int)(groupLevel)].pflags);

				pItem.TblPara.shading =
                    (int)(groups[(int)(groupLevel)].ParShading);

				pItem.TblPara.SpaceBefore =
                    (int)(groups[(int)(groupLevel)].SpaceBefore);

				pItem.TblPara.SpaceAfter =
                    (int)(groups[(int)(groupLevel)].SpaceAfter);

				pItem.TblPara.SpaceBetween =
                    (int)(groups[(int)(groupLevel)].SpaceBetween);

				pItem.TblPara.LineSpacing =
                    (int)(groups[(int)(groupLevel)].LineSpacing);

				pItem.TblPara.BkColor =
                    (groups[(int)(groupLevel)].ParaBkColor);

				pItem.TblPara.BorderColor =
                    (groups[(int)(groupLevel)].ParaBorderColor);

				// NewTabId turns the group's tab set into a table id, so the item stores an index
				// rather than the tab object.
				pItem.TblPara.TabId =
                    NewTabId(0, groups[(int)(groupLevel)].tab);

                pItem.RtfLs = (int)(groups[(int)(groupLevel)].RtfLs);

				pItem.lvl = (int)(groups[(int)(groupLevel)].ListLvl);
			}

			return true;
		}

		/// <summary>
		///  Set typeface
		/// </summary>
		///
		/// <param name="rtf">RTF file information</param>
		/// <param name="typeface">output typeface</param>
		/// <param name="theme">input theme</param>
		///
		/// <returns>TRUE if set theme font</returns>
		internal bool SetXmlThemeFont(tc.ClsRtf rtf,
            ref string typeface, string theme)
		{
			tc.StrRtfGroup[] groups = rtf.group;
			int groupLevel = (int)(rtf.GroupLevel);

            // A theme name selects the Latin, complex-script (CS) or East Asian typeface of the
            // major or minor theme font. The HAnsi names map to the same Latin faces as the Ansi
            // names.
            if (strcmpi(theme, "majorAnsi") == 0)
            {
                typeface = rtf.MajorFont.TypeFace;
            }
            else if(strcmpi(theme, "minorAnsi")==0)
            {
                typeface = rtf.MinorFont.TypeFace;
            }
            
            if(strcmpi(theme, "majorBidi")==0)
            {
                typeface = rtf.MajorFont.TypeFaceCS;
            }
            else if (strcmpi(theme, "minorBidi") == 0)
            {
                typeface = rtf.MinorFont.TypeFaceCS;
            }
            
            if (strcmpi(theme, "majorEastAsia")==0)
            {
                typeface = rtf.MajorFont.TypeFaceEA;
            }
            else if (strcmpi(theme, "minorEastAsia") == 0)
            {
                typeface = rtf.MinorFont.TypeFaceEA;
            }
            	
            if(strcmpi(theme, "majorHAnsi")==0)
            {
                typeface =rtf.MajorFont.TypeFace;
            }
            else if(strcmpi(theme, "minorHAnsi")==0)
            {
                typeface = rtf.MinorFont.TypeFace;
            }
										
			// An unknown theme name leaves typeface as it was; the method returns true whether or
			// not any name matched.
			return true;
		}

		/// <summary>
		/// Size to Twips
		/// </summary>
		/// <param name="size">Size to convert</param>
		/// <param name="horz">horizontal size</param>
		/// <returns>size in Twips</returns>
		internal int SizeToTwips(string size, bool horz)
		{
            // Forwards to SizeToTwips2 with percentage handling off; the percentage result is
            // discarded and the last argument is true.
            return SizeToTwips2(size, horz, false, out _, true);
        }

		/// <summary>
		/// Size to Twips
		/// </summary>
		/// <param name="size">Size to convert</param>
		/// <param name="horz">horizontal size</param>
		/// <param name="HandlePercentage">Activate Percentage handling</param>
		/// <param name="pIsPercentage">set if the size is a percentage</param>
		/// <returns>size in Twips</returns>
		internal int SizeToTwips(string size, bool horz, bool HandlePercentage, out bool pIsPercentage)
		{
            // Passes the caller's percentage options straight through, so pIsPercentage is
            // whatever SizeToTwips2 sets.
            return SizeToTwips2(size, horz, HandlePercentage, out pIsPercentage, true);
        }
	}
}
