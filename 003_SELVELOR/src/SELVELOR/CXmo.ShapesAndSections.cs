/*
 * Serializes a document's section properties, its settings part, VML shapes (pictures, polylines
 * and text boxes), special characters and style formatting as WordprocessingML, streaming
 * everything into the current XML buffer of a tc.ClsRtfOut. Elements are built in the same way
 * throughout: a call with a tag name starts an element, later calls with an empty tag name add
 * attributes to it, and a call with the final true argument closes it. Lengths stored as
 * floating-point values are multiplied by 1440 before writing. Integer fields such as column
 * widths and frame margins are written as stored or converted to points. WriteXmlSettings creates
 * its own buffer and switches back to the caller's buffer when it finishes, while the other
 * writers write into whichever buffer is current.
 */
namespace SELVELOR {

	internal partial class CXmo : COp {
		/// <summary>
		/// Writes one w:sectPr for section index sect from TerSect (layout) and TerSect1 (saved
		/// header/footer flags); the order of the child elements follows the call order below, and
		/// the method always returns true.
		/// </summary>
		internal bool WriteXmlSectProps(tc.ClsRtfOut rtf, int sect) {
			OpenXmlBlock(rtf, "w:sectPr", true);
			int i;
			// When WmParaFID is set and no buffer of type 4 exists yet, WriteXmlHdrFtr is called
			// with -1, -1 before any header or footer reference is written.
			if (mTER.WmParaFID > 0) {
				i = 0;
				for (; i < rtf.TotalXmlBufs; i++) {
					if (rtf.XmlBuf[i].type == 4) {
						break;
					}
				}
				if (i == rtf.TotalXmlBufs) {
					WriteXmlHdrFtr(rtf, -1, -1);
				}
			}
			// Up to eight references can be written; the last argument is the suffix that
			// WriteXmlHdrFtrRef receives: empty for default, "f" for first, "r" for odd and "l"
			// for even.
			if (mTER.TerSect1[sect].hdr.saved) {
				WriteXmlHdrFtrRef(rtf, "default", "header", sect, "");
			}
			if (mTER.TerSect1[sect].fhdr.saved) {
				WriteXmlHdrFtrRef(rtf, "first", "header", sect, "f");
			}
			if (mTER.TerSect1[sect].rhdr.saved) {
				WriteXmlHdrFtrRef(rtf, "odd", "header", sect, "r");
			}
			if (mTER.TerSect1[sect].lhdr.saved) {
				WriteXmlHdrFtrRef(rtf, "even", "header", sect, "l");
			}
			if (mTER.TerSect1[sect].ftr.saved) {
				WriteXmlHdrFtrRef(rtf, "default", "footer", sect, "");
			}
			if (mTER.TerSect1[sect].fftr.saved) {
				WriteXmlHdrFtrRef(rtf, "first", "footer", sect, "f");
			}
			if (mTER.TerSect1[sect].rftr.saved) {
				WriteXmlHdrFtrRef(rtf, "odd", "footer", sect, "r");
			}
			if (mTER.TerSect1[sect].lftr.saved) {
				WriteXmlHdrFtrRef(rtf, "even", "footer", sect, "l");
			}
			// Landscape swaps the stored width and height, so the w:w attribute always carries the
			// longer side of a landscape page; for example, 8.5 x 11 in landscape gives w:w 15840
			// and w:h 12240.
			if (mTER.TerSect[sect].IsPortrait) {
				WriteXmlTagInt(rtf, "w:pgSz", "w:w", (int)(mTER.TerSect[sect].PprWidth * 1440f));
				WriteXmlTagInt(rtf, "", "w:h", (int)(mTER.TerSect[sect].PprHeight * 1440f), true);
			} else {
				WriteXmlTagInt(rtf, "w:pgSz", "w:w", (int)(mTER.TerSect[sect].PprHeight * 1440f));
				WriteXmlTagInt(rtf, "", "w:h", (int)(mTER.TerSect[sect].PprWidth * 1440f));
				WriteXmlTagStr(rtf, "", "w:orient", "landscape", true);
			}
			// Flag bit 8 negates the top margin and flag bit 16 negates the bottom margin; for
			// example, TopMargin 1.0 with bit 8 set is written as -1440.
			int num = (mTER.TerSect[sect].flags & 8) != 0 ? -1 : 1;
			WriteXmlTagInt(rtf, "w:pgMar", "w:top", (int)(mTER.TerSect[sect].TopMargin * num * 1440f));
			num = ((mTER.TerSect[sect].flags & 16) != 0 ? -1 : 1);
			WriteXmlTagInt(rtf, "", "w:bottom", (int)(mTER.TerSect[sect].BotMargin * num * 1440f));
			// With flag bit 65536 set, the gutter is subtracted from the left margin because it is
			// written separately as w:gutter; for example, left 1.25 with gutter 0.25 is written
			// as 1440.
			float num2 = mTER.TerSect[sect].LeftMargin;
			if ((mTER.TerSect[sect].flags & 65536) != 0) {
				num2 -= mTER.TerSect[sect].gutter;
			}
			WriteXmlTagInt(rtf, "", "w:left", (int)(num2 * 1440f));
			WriteXmlTagInt(rtf, "", "w:right", (int)(mTER.TerSect[sect].RightMargin * 1440f));
			WriteXmlTagInt(rtf, "", "w:header", (int)(mTER.TerSect[sect].HdrMargin * 1440f));
			WriteXmlTagInt(rtf, "", "w:footer", (int)(mTER.TerSect[sect].FtrMargin * 1440f));
			WriteXmlTagInt(rtf, "", "w:gutter", (int)(mTER.TerSect[sect].gutter * 1440f), true);
			// w:num is written only for more than one column; flag bit 8192 marks unequal columns
			// and adds one w:col per column, using ColWidth and ColSpace as stored without the
			// 1440 scaling.
			if (OpenXmlBlock(rtf, "w:cols", false)) {
				if (mTER.TerSect[sect].columns > 1) {
					WriteXmlTagInt(rtf, "", "w:num", mTER.TerSect[sect].columns);
				}
				WriteXmlTagInt(rtf, "", "w:space", (int)(mTER.TerSect[sect].ColumnSpace * 1440f));
				if ((mTER.TerSect[sect].flags & 2048) != 0) {
					WriteXmlTagBool(rtf, "", "w:sep", true);
				}
				if ((mTER.TerSect[sect].flags & 8192) != 0) {
					WriteXmlTagBool(rtf, "", "w:equalWidth", false);
				}
				WriteXmlText(rtf, ">");
				if ((mTER.TerSect[sect].flags & 8192) != 0) {
					for (i = 0; i < mTER.TerSect[sect].columns; i++) {
						WriteXmlTagInt(rtf, "w:col", "w:w", mTER.TerSect[sect].ColWidth[i]);
						WriteXmlTagInt(rtf, "", "w:space", mTER.TerSect[sect].ColSpace[i], true);
					}
				}
				CloseXmlBlock(rtf, "w:cols");
			}
			// A clear bit 1 makes the section continuous; a set bit 1 writes no w:type element.
			if ((mTER.TerSect[sect].flags & 1) == 0) {
				WriteXmlTagStr(rtf, "w:type", "w:val", "continuous", true);
			}
			WriteXmlTagInt(rtf, "w:paperSrc", "w:first", mTER.TerSect[sect].FirstPageBin);
			WriteXmlTagInt(rtf, "", "w:other", mTER.TerSect[sect].bin, true);
			if ((mTER.TerSect[sect].flags & 1024) != 0) {
				WriteXmlTagStr(rtf, "w:docGrid", "w:type", "linesAndChars");
				WriteXmlTagInt(rtf, "", "w:linePitch", mTER.TerSect[sect].LineSpace, true);
			}
			if ((mTER.TerSect[sect].flags & 512) != 0) {
				WriteXmlTagInt(rtf, "w:lnNumType", "w:countBy", mTER.TerSect[sect].LineStep, true);
			}
			if (mTER.ProtectForm && mTER.TerArg.ReadOnly) {
				WriteXmlTagBool(rtf, "w:formProt", "w:val", true, true);
			}
			// w:pgNumType is opened with no attributes; w:start is added only when flag bit 2 is
			// set, and the empty call after the format switch closes the tag.
			WriteXmlTagStr(rtf, "w:pgNumType", "", "");
			if ((mTER.TerSect[sect].flags & 2) != 0) {
				WriteXmlTagInt(rtf, "", "w:start", mTER.TerSect[sect].FirstPageNo);
			}
			// PageNumFmt maps 1 to upperLetter, 2 to lowerLetter, 3 to upperRoman and 4 to
			// lowerRoman; any other nonzero value writes no w:fmt.
			if (mTER.TerSect[sect].PageNumFmt != 0) {
				if (mTER.TerSect[sect].PageNumFmt == 2) {
					WriteXmlTagStr(rtf, "", "w:fmt", "lowerLetter");
				} else if (mTER.TerSect[sect].PageNumFmt == 1) {
					WriteXmlTagStr(rtf, "", "w:fmt", "upperLetter");
				} else if (mTER.TerSect[sect].PageNumFmt == 4) {
					WriteXmlTagStr(rtf, "", "w:fmt", "lowerRoman");
				} else if (mTER.TerSect[sect].PageNumFmt == 3) {
					WriteXmlTagStr(rtf, "", "w:fmt", "upperRoman");
				}
			}
			WriteXmlTagStr(rtf, "", "", "", true);
			if (mTER.TerSect[sect].flow == 2) {
				WriteXmlTagStr(rtf, "w:textFlow", "w:val", "tbRl", true);
				WriteXmlTagBool(rtf, "w:bidi", "w:val", true, true);
			}
			// Bit 128 (center) is tested before bit 256 (bottom), so center wins when both bits
			// are set.
			if ((mTER.TerSect[sect].flags & 128) != 0) {
				WriteXmlTagStr(rtf, "w:vAlign", "w:val", "center", true);
			} else if ((mTER.TerSect[sect].flags & 256) != 0) {
				WriteXmlTagStr(rtf, "w:vAlign", "w:val", "bottom", true);
			}
			if (!mTER.EndnoteAtSect) {
				WriteXmlTagBool(rtf, "w:noEndnote", "w:val", true, true);
			}
			if ((mTER.TerSect[sect].flags & 4) != 0) {
				WriteXmlTagBool(rtf, "w:titlePg", "w:val", true, true);
			}
			// The low four border bits select the sides (1 top, 2 bottom, 4 left, 8 right), and
			// the sides are written in the order left, top, right, bottom.
			if ((mTER.TerSect[sect].border & 0xF) != 0) {
				OpenXmlBlock(rtf, "w:pgBorders", false);
				WriteXmlTagStr(rtf, "", "w:offsetFrom", "page");
				WriteXmlText(rtf, ">");
				if ((mTER.TerSect[sect].border & 4) != 0) {
					WriteXmlSectBorder(rtf, "w:left", sect, 2);
				}
				if ((mTER.TerSect[sect].border & 1) != 0) {
					WriteXmlSectBorder(rtf, "w:top", sect, 2);
				}
				if ((mTER.TerSect[sect].border & 8) != 0) {
					WriteXmlSectBorder(rtf, "w:right", sect, 3);
				}
				if ((mTER.TerSect[sect].border & 2) != 0) {
					WriteXmlSectBorder(rtf, "w:bottom", sect, 1);
				}
				CloseXmlBlock(rtf, "w:pgBorders");
			}
			CloseXmlBlock(rtf, "w:sectPr");
			return true;
		}

		/// <summary>
		/// Creates the word/settings.xml part as a new compressed buffer entry of type 8, fills it,
		/// registers it in the parent's relationship buffer and in the content types, then restores
		/// the buffer that was current on entry.
		/// </summary>
		internal bool WriteXmlSettings(tc.ClsRtfOut rtf, int ParentBuf) {
			// The current buffer is saved first because SwitchXmlBuf below redirects all writes;
			// the switch at the end relies on this saved value.
			int curXmlBuf = rtf.CurXmlBuf;
			if (rtf.TotalXmlBufs >= rtf.MaxXmlBufs) {
				ExpandXmlBufTable(rtf);
			}
			int totalXmlBufs = rtf.TotalXmlBufs;
			rtf.TotalXmlBufs++;
			rtf.XmlBuf[totalXmlBufs] = new tc.ClsXmlBuf();
			rtf.XmlBuf[totalXmlBufs].IsOpen = false;
			rtf.XmlBuf[totalXmlBufs].type = 8;
			rtf.XmlBuf[totalXmlBufs].HiComp = true;
			rtf.XmlBuf[totalXmlBufs].compress = true;
			rtf.XmlBuf[totalXmlBufs].name = "word/settings.xml";
			if (!AllocXmlBuf(rtf, totalXmlBufs, 5000)) {
				return false;
			}
			SwitchXmlBuf(rtf, totalXmlBufs);
			WriteXmlText(rtf, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
			OpenXmlBlock(rtf, "w:settings", false);
			WriteCommonXmlns(rtf);
			WriteXmlText(rtf, "xmlns:sl=\"http://schemas.openxmlformats.org/schemaLibrary/2006/main\" ");
			WriteXmlText(rtf, ">");
			// The even-and-odd header setting is taken only from section 0's flag 0x1000 and
			// applies to the whole document.
			if ((mTER.TerSect[0].flags & 0x1000) != 0) {
				WriteXmlTag(rtf, "w:evenAndOddHeaders", true);
			}
			WriteXmlTagInt(rtf, "w:defaultTabStop", "w:val", mTER.DefTabWidth, true);
			WriteXmlTagBool(rtf, "w:trackRevisions", "w:val", mTER.TrackChanges, true);
			if (mTER.TerArg.ReadOnly && mTER.ProtectForm) {
				WriteXmlTagStr(rtf, "w:documentProtection", "w:edit", "forms");
				WriteXmlTagInt(rtf, "", "w:enforcement", 1, true);
			}
			if (OpenXmlBlock(rtf, "w:endnotePr", true)) {
				WriteXmlTagStr(rtf, "w:pos", "w:val", mTER.EndnoteAtSect ? "sectEnd" : "docEnd", true);
				CloseXmlBlock(rtf, "w:endnotePr");
			}
			if (OpenXmlBlock(rtf, "w:compat", true)) {
				if (!mTER.UseHtmlAutoSpacing) {
					WriteXmlTag(rtf, "w:doNotUseHTMLParagraphAutoSpacing", true);
				}
				CloseXmlBlock(rtf, "w:compat");
			}
			CloseXmlBlock(rtf, "w:settings");
			// The relationship id is built from the new buffer's index, so a buffer at index 12 is
			// linked as rId12; no relationship is added when the parent has no relationship
			// buffer.
			if (rtf.XmlBuf[ParentBuf].RelBuf > 0) {
				string text = $"rId{totalXmlBufs}";
				SwitchXmlBuf(rtf, rtf.XmlBuf[ParentBuf].RelBuf);
				AddRelationship(rtf, text, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/settings", "settings.xml");
			}
			AddContentType(rtf, "/word/settings.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml");
			SwitchXmlBuf(rtf, curXmlBuf);
			return true;
		}

		/// <summary>
		/// Writes one frame as a w:pict containing a VML element and returns the last text line it
		/// consumed, which is BegLine unless a text box absorbs the following lines of the same
		/// frame.
		/// </summary>
		internal int WriteXmlShape(tc.ClsRtfOut rtf, int BegLine, int ParaFID) {
			int num = BegLine;
			int shapeType = 0;
			// With no frame id supplied, the id is taken from the frame id of BegLine; if the
			// result is still zero, nothing is written.
			if (ParaFID == 0 && BegLine >= 0) {
				ParaFID = mTER.text[BegLine].fid;
			}
			if (ParaFID != 0) {
				if (!OpenXmlBlock(rtf, "w:pict", true)) {
					return num;
				}
				int num2;
				bool flag = false;
				string text = "v:shape";
				// A picture shape (type 75) with a nonzero crop on any side is written as v:image
				// instead of v:shape, and flag records that a crop is present so the crop
				// attributes are written later.
				if ((mTER.ParaFrame[ParaFID].ShapeType == 75) && (num2 = mTER.ParaFrame[ParaFID].pict) > 0 && (flag = mTER.TerFont[num2].CropLeft != 0 ||
					 mTER.TerFont[num2].CropRight != 0 || mTER.TerFont[num2].CropTop != 0 || mTER.TerFont[num2].CropBot != 0)) {
					text = "v:image";
				}
				if (OpenXmlBlock(rtf, text, false)) {
					int num3 = mTER.ParaFrame[ParaFID].pict;
					// Frames without a picture, and frames linked through NextId or PrevId, get
					// the id TotalFonts + ParaFID; the mso-next-textbox link further down builds
					// ids with the same formula, so linked text boxes can refer to each other.
					if (num3 == 0 || mTER.ParaFrame[ParaFID].NextId > 0 || mTER.ParaFrame[ParaFID].PrevId > 0) {
						num3 = mTER.TotalFonts + ParaFID;
					}
					string text2 = $"_x0000_i{num3}";
					WriteXmlTagStr(rtf, "", "id", text2);
					shapeType = mTER.ParaFrame[ParaFID].ShapeType;
					// For shape type 0 without a picture, the type is derived from the flags;
					// later tests override earlier ones, so 0x100 (20) beats 0x200 (1), which
					// beats 0x80 (202).
					if (shapeType == 0 && mTER.ParaFrame[ParaFID].pict == 0) {
						if ((mTER.ParaFrame[ParaFID].flags & 0x80) != 0) {
							shapeType = 202;
						}
						if ((mTER.ParaFrame[ParaFID].flags & 0x200) != 0) {
							shapeType = 1;
						}
						if ((mTER.ParaFrame[ParaFID].flags & 0x100) != 0) {
							shapeType = 20;
						}
					}
					if (mTER.ParaFrame[ParaFID].PointCount == 0 || mTER.ParaFrame[ParaFID].pPoint == null) {
						text2 = $"#_x0000_t{shapeType}";
						WriteXmlTagStr(rtf, "", "type", text2);
					}
					// Crop values are converted to a percentage of the original picture size; for
					// example, CropLeft 150 on an OrigPictWidth of 600 gives cropleft="25%".
					if (flag) {
						num2 = mTER.ParaFrame[ParaFID].pict;
						int origPictWidth = mTER.TerFont[num2].OrigPictWidth;
						int origPictHeight = mTER.TerFont[num2].OrigPictHeight;
						if (mTER.TerFont[num2].CropLeft != 0) {
							text2 = $"{MulDiv(mTER.TerFont[num2].CropLeft, 100, origPictWidth)}%";
							WriteXmlTagStr(rtf, "", "cropleft", text2);
						}
						if (mTER.TerFont[num2].CropRight != 0) {
							text2 = $"{MulDiv(mTER.TerFont[num2].CropRight, 100, origPictWidth)}%";
							WriteXmlTagStr(rtf, "", "cropright", text2);
						}
						if (mTER.TerFont[num2].CropTop != 0) {
							text2 = $"{MulDiv(mTER.TerFont[num2].CropTop, 100, origPictHeight)}%";
							WriteXmlTagStr(rtf, "", "croptop", text2);
						}
						if (mTER.TerFont[num2].CropBot != 0) {
							text2 = $"{MulDiv(mTER.TerFont[num2].CropBot, 100, origPictHeight)}%";
							WriteXmlTagStr(rtf, "", "cropbottom", text2);
						}
					}
					string xmlShapeStyle = GetXmlShapeStyle(rtf, ParaFID);
					WriteXmlTagStr(rtf, "", "style", xmlShapeStyle);
					if (mTER.ParaFrame[ParaFID].PointCount > 0) {
						text2 = $"{mTER.ParaFrame[ParaFID].width},{mTER.ParaFrame[ParaFID].height}";
						WriteXmlTagStr(rtf, "", "coordsize", text2);
					}
					WriteXmlTagStr(rtf, "", "o:allowincell", (mTER.ParaFrame[ParaFID].flags & 0x1000000) != 0 ? "t" : "f");
					WriteXmlTagStr(rtf, "", "filled", (mTER.ParaFrame[ParaFID].FillPattern == 1) ? "t" : "f");
					if (mTER.ParaFrame[ParaFID].FillPattern == 1) {
						text2 = GetXmlHexColorStr(rtf, mTER.ParaFrame[ParaFID].BackColor, tc.CLR_WHITE);
						WriteXmlTagStr(rtf, "", "fillcolor", text2);
					}
					// A stroke is written only when flag 0x400 is set, and it is suppressed by
					// flags2 bit 0x40 or by a picture shape on a canvas; otherwise stroked="f" is
					// written.
					bool flag2 = (mTER.ParaFrame[ParaFID].flags & 0x400) != 0;
					if ((mTER.ParaFrame[ParaFID].flags2 & 0x40) != 0) {
						flag2 = false;
					}
					if (mTER.ParaFrame[ParaFID].canvas > 0 && mTER.ParaFrame[ParaFID].ShapeType == 75) {
						flag2 = false;
					}
					if (flag2) {
						text2 = $"{TwipsToPointsDec(mTER.ParaFrame[ParaFID].LineWdth)}pt";
						WriteXmlTagStr(rtf, "", "strokeweight", text2);
						text2 = GetXmlHexColorStr(rtf, mTER.ParaFrame[ParaFID].LineColor, tc.CLR_BLACK);
						WriteXmlTagStr(rtf, "", "strokecolor", text2);
					} else {
						WriteXmlTagStr(rtf, "", "stroked", "f");
					}
					WriteXmlText(rtf, ">");
					// Frames that are not text boxes (flag 0x80 clear and type other than 202), as
					// well as the WmParaFID frame, get picture data or a path; every other frame
					// becomes a v:textbox.
					if ((mTER.ParaFrame[ParaFID].flags & 0x80) == 0 && mTER.ParaFrame[ParaFID].ShapeType != 202 || ParaFID == mTER.WmParaFID) {
						if (mTER.ParaFrame[ParaFID].ShapeType == 75) {
							num2 = mTER.ParaFrame[ParaFID].pict;
							// Picture type 11 and any failure of WriteXmlPictData leave out
							// v:imagedata entirely.
							if (mTER.TerFont[num2].PictType != 11 && WriteXmlPictData(rtf, num2, out var PictRelsId)) {
								WriteXmlTagStr(rtf, "v:imagedata", "r:id", PictRelsId);
								WriteXmlTagStr(rtf, "", "o:title", "");
								WriteXmlTagStr(rtf, "", "xmlns:o", "urn:schemas-microsoft-com:office:office");
								WriteXmlTagStr(rtf, "", "xmlns:r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", true);
							}
						} else if (mTER.ParaFrame[ParaFID].PointCount > 0 && mTER.ParaFrame[ParaFID].pPoint != null && OpenXmlBlock(rtf, "v:path", false)) {
							// The path is written as "m" with the first point, then "l" followed
							// by the remaining points, ending with "e"; for example, three points
							// give v="m 0,0 l 100,0 100,50  e".
							text2 = $"v=\"m {mTER.ParaFrame[ParaFID].pPoint[0].X},{mTER.ParaFrame[ParaFID].pPoint[0].Y} ";
							WriteXmlText(rtf, text2);
							for (int i = 1; i < mTER.ParaFrame[ParaFID].PointCount; i++) {
								if (i == 1) {
									WriteXmlText(rtf, "l ");
								}
								text2 = $"{mTER.ParaFrame[ParaFID].pPoint[i].X},{mTER.ParaFrame[ParaFID].pPoint[i].Y} ";
								WriteXmlText(rtf, text2);
							}
							WriteXmlText(rtf, " e\">");
							CloseXmlBlock(rtf, "v:path");
						}
					} else if (OpenXmlBlock(rtf, "v:textbox", false)) {
						int num4;
						// The left and right insets both come from margin, and the top and bottom
						// insets come from TopMarg and BotMarg only when those are positive,
						// otherwise 0.
						int num5 = num4 = mTER.ParaFrame[ParaFID].margin;
						int num6 = 0;
						int num7 = 0;
						if (mTER.ParaFrame[ParaFID].TopMarg > 0) {
							num6 = mTER.ParaFrame[ParaFID].TopMarg;
						}
						if (mTER.ParaFrame[ParaFID].BotMarg > 0) {
							num7 = mTER.ParaFrame[ParaFID].BotMarg;
						}
						text2 = $"{TwipsToPointsDec(num5)}pt, {TwipsToPointsDec(num6)}pt, {TwipsToPointsDec(num4)}pt, {TwipsToPointsDec(num7)}pt";
						WriteXmlTagStr(rtf, "", "inset", text2);
						xmlShapeStyle = "";
						if (mTER.ParaFrame[ParaFID].TextAngle != 0) {
							xmlShapeStyle = "layout-flow:vertical; ";
						}
						if (mTER.ParaFrame[ParaFID].TextAngle == 90) {
							xmlShapeStyle += "mso-layout-flow-alt:bottom-to-top; ";
						}
						// mso-next-textbox points to the linked frame's id, which matches the id
						// that frame receives when it is written.
						if (mTER.ParaFrame[ParaFID].NextId > 0) {
							xmlShapeStyle += "mso-next-textbox:";
							int num8 = mTER.TotalFonts + mTER.ParaFrame[ParaFID].NextId;
							text2 = $"_x0000_i{num8}";
							xmlShapeStyle = xmlShapeStyle + text2 + "; ";
						}
						if (xmlShapeStyle.Length > 0) {
							WriteXmlTagStr(rtf, "", "style", xmlShapeStyle);
						}
						WriteXmlText(rtf, ">");
						if (OpenXmlBlock(rtf, "w:txbxContent", true)) {
							int j;
							// The loop advances j while the next line belongs to the same frame,
							// so the whole run of frame lines, from BegLine to the end of line j,
							// is written into the text box, and j becomes the return value.
							for (j = BegLine; j + 1 < mTER.TotalLines && mTER.text[j + 1].fid == ParaFID; j++) {
							}
							num = j;
							WriteXmlRange(rtf, rtf.CurXmlBuf, BegLine, 0, num, mTER.text[num].len, ParaFID, 0);
							CloseXmlBlock(rtf, "w:txbxContent");
						}
						CloseXmlBlock(rtf, "v:textbox");
					}
					if ((mTER.ParaFrame[ParaFID].flags2 & 2) != 0) {
						WriteXmlTagStr(rtf, "v:stroke", "startarrow", "block", true);
					}
					if ((mTER.ParaFrame[ParaFID].flags2 & 1) != 0) {
						WriteXmlTagStr(rtf, "v:stroke", "endarrow", "block", true);
					}
					// Wrapping is skipped when flags2 bit 0x80 is set; topAndBottom (0x2000) is
					// checked before none (0x4000), and text (0x40000000) before char
					// (0x20000000), with square and margin as the defaults.
					if ((mTER.ParaFrame[ParaFID].flags2 & 0x80) == 0) {
						WriteXmlTagStr(rtf, "w10:wrap", "", "");
						string Val;
						if ((mTER.ParaFrame[ParaFID].flags & 0x2000) != 0) {
							Val = "topAndBottom";
						} else if ((mTER.ParaFrame[ParaFID].flags & 0x4000) != 0) {
							Val = "none";
						} else {
							Val = "square";
						}
						WriteXmlTagStr(rtf, "", "type", Val);
						if ((mTER.ParaFrame[ParaFID].flags & 0x40000000) != 0) {
							Val = "text";
						} else if ((mTER.ParaFrame[ParaFID].flags & 0x20000000) != 0) {
							Val = "char";
						} else {
							Val = "margin";
						}
						WriteXmlTagStr(rtf, "", "anchorx", Val, true);
					}
					CloseXmlBlock(rtf, text);
				}
				CloseXmlBlock(rtf, "w:pict");
			}
			return num;
		}
		/// <summary>
		/// Writes the element for one special character and always returns true; characters that
		/// match no branch produce no output.
		/// </summary>
		internal bool WriteXmlSpecChar(tc.ClsRtfOut rtf, char chr, int font, int line) {
			// XmoFlags bit 8 suppresses page and column breaks, and so do lines inside a frame or
			// a cell (nonzero fid or cid).
			bool flag = (rtf.XmoFlags & 8) != 0;
			// Fonts with style bit 0x80 are written as objects, whatever the character is.
			if ((mTER.TerFont[font].style & 0x80) != 0) {
				WriteXmlObject(rtf, font);
			} else if (chr == '\f' && mTER.text[line].fid == 0 && mTER.text[line].cid == 0 && !flag) {
				WriteXmlTagStr(rtf, "w:br", "w:type", "page", true);
			} else if (chr == '\u0016' && mTER.text[line].fid == 0 && mTER.text[line].cid == 0 && !flag) {
				WriteXmlTagStr(rtf, "w:br", "w:type", "column", true);
			} else if (chr == '\u000f') {
				WriteXmlTagStr(rtf, "w:br", "w:type", "textWrapping", true);
			} else if (chr == '\u0006') {
				WriteXmlTagStr(rtf, "w:softHyphen", "", "", true);
			} else if (chr == '\u0017') {
				WriteXmlTagStr(rtf, "w:noBreakHyphen", "", "", true);
			} else if (chr == 60) {
				OpenXmlTextBlock(rtf, true);
				WriteXmlText(rtf, "&lt;");
				CloseXmlTextBlock(rtf);
			} else if (chr == 62) {
				OpenXmlTextBlock(rtf, true);
				WriteXmlText(rtf, "&gt;");
				CloseXmlTextBlock(rtf);
			} else if (chr == 38) {
				OpenXmlTextBlock(rtf, true);
				WriteXmlText(rtf, "&amp;");
				CloseXmlTextBlock(rtf);
			}
			return true;
		}
		/// <summary>
		/// Copies a style's paragraph fields into a fresh StrPfmt and hands it to WriteXmlParaProps
		/// with -1 in place of the paragraph-specific arguments.
		/// </summary>
		internal bool WriteXmlStyleParaProps(tc.ClsRtfOut rtf, int sty) {
			tc.StrPfmt pfmt = default(tc.StrPfmt);
			int num = (int)mTER.StyleId[sty].ParaMask;
			pfmt.LeftIndentTwips = mTER.StyleId[sty].LeftIndentTwips;
			pfmt.RightIndentTwips = mTER.StyleId[sty].RightIndentTwips;
			pfmt.FirstIndentTwips = mTER.StyleId[sty].FirstIndentTwips;
			pfmt.flags = mTER.StyleId[sty].ParaFlags;
			pfmt.shading = mTER.StyleId[sty].shading;
			pfmt.SpaceBefore = mTER.StyleId[sty].SpaceBefore;
			pfmt.SpaceAfter = mTER.StyleId[sty].SpaceAfter;
			pfmt.SpaceBetween = mTER.StyleId[sty].SpaceBetween;
			pfmt.TabId = mTER.StyleId[sty].TabId;
			pfmt.LineSpacing = mTER.StyleId[sty].LineSpacing;
			pfmt.pflags = mTER.StyleId[sty].pflags;
			pfmt.BltId = mTER.StyleId[sty].BltId;
			pfmt.BkColor = mTER.StyleId[sty].ParaBkColor;
			// A white background with no shading clears FFLAG_MASK from the mask passed on.
			if (pfmt.BkColor == tc.CLR_WHITE && pfmt.shading == 0) {
				tc.ResetUintFlag(ref num, FFLAG_MASK);
			}
			pfmt.OutlineLevel = mTER.StyleId[sty].OutlineLevel;
			pfmt.BorderColor = mTER.StyleId[sty].ParaBorderColor;
			pfmt.flow = mTER.StyleId[sty].ParaFlow;
			return WriteXmlParaProps(rtf, -1, pfmt, (uint)num, false, true, -1, -1, -1, -1);
		}

		/// <summary>
		/// Copies a style's character fields into a fresh StrFont and writes them through
		/// WriteXmlRunProps with the style's CharMask and StyleMask.
		/// </summary>
		internal bool WriteXmlStyleRunProps(tc.ClsRtfOut rtf, int sty) {
			tc.StrFont fmt = default(tc.StrFont);
			int mask = mTER.StyleId[sty].CharMask;
			fmt.TypeFace = mTER.StyleId[sty].TypeFace;
			fmt.TwipsSize = mTER.StyleId[sty].TwipsSize;
			fmt.style = mTER.StyleId[sty].style;
			fmt.TextColor = mTER.StyleId[sty].TextColor;
			fmt.TextBkColor = mTER.StyleId[sty].TextBkColor;
			// A white text background clears bit 16 of the mask, so that bit is not passed on to
			// WriteXmlRunProps.
			if (IsSameColor(fmt.TextBkColor, tc.CLR_WHITE)) {
				tc.ResetUintFlag(ref mask, 16);
			}
			fmt.expand = mTER.StyleId[sty].expand;
			fmt.offset = mTER.StyleId[sty].offset;
			fmt.ScaleX = mTER.StyleId[sty].CharScaleX;
			return WriteXmlRunProps(rtf, -1, fmt, mask, mTER.StyleId[sty].StyleMask, false);
		}

	}
}
