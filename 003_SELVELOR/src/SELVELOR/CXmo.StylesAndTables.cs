using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace SELVELOR
{
	internal partial class CXmo : COp
	{
		//----- xml --------
		
		[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Unicode)] 
		internal struct StrZipCentral // Zip file central start record
		{
			/// <summary>
			/// The field order and Pack=1 make Marshal.SizeOf match the packed on-disk record byte
			/// for byte. Adding, removing or reordering a field changes every byte written to the
			/// central directory.
			/// </summary>
			internal uint sign;
			internal ushort VerMade;
			internal ushort VerNeeded;
			internal ushort flags;
			internal ushort method;
			internal ushort time;
			internal ushort date;
			internal uint crc;
			internal uint CmpSize;
			internal uint UncmpSize;
			internal ushort FileNameLen;
			internal ushort ExtraLen;
			internal ushort CommentLen;
			internal ushort DiskNum;
			internal ushort InternalAttrib;
			internal uint ExternalAttrib;
			internal uint OffsetLocalHdr;
  
			internal byte[] ToByteArray()
			{
				// ToByteArray copies the marshalled struct into a managed array one byte at a
				// time. Only rawsize bytes are copied, so the extra allocated byte is never read.
				int rawsize = Marshal.SizeOf(this);
				IntPtr buffer = Marshal.AllocCoTaskMem(rawsize+1);
				Marshal.StructureToPtr(this, buffer, true);
				byte[] rawdatas = new byte[rawsize];
				for( int i =0 ; i < rawsize ; i++ )
					rawdatas[i] = Marshal.ReadByte(buffer,i);
				Marshal.FreeCoTaskMem(buffer);
				return rawdatas;
			}
		};

		[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Unicode)] 
		internal struct StrZipCentralEnd // Zip file central end record
		{
			/// <summary>
			/// This struct must stay packed and in this order for the same reason as the central
			/// record. Its serialized size is the fixed part of the end-of-central-directory
			/// record.
			/// </summary>
			internal uint sign;
			internal ushort DiskNum;
			internal ushort CentralDirDiskNum;
			internal ushort NumCentralRecsOnDisk;
			internal ushort NumCentralRecsHere;
			internal uint SizeCentralDir;
			internal uint OffsetCentralDir;
			internal ushort CommentLength;
	  
			internal byte[] ToByteArray()
			{
				// ToByteArray works the same way as in StrZipCentral: it copies rawsize bytes and
				// frees the unmanaged block before returning.
				int rawsize = Marshal.SizeOf(this);
				IntPtr buffer = Marshal.AllocCoTaskMem(rawsize+1);
				Marshal.StructureToPtr(this, buffer, true);
				byte[] rawdatas = new byte[rawsize];
				for( int i =0 ; i < rawsize ; i++ )
					rawdatas[i] = Marshal.ReadByte(buffer,i);
				Marshal.FreeCoTaskMem(buffer);
				return rawdatas;
			}
		};

		/// <summary>
		/// WriteXmlStylesheet builds word/styles.xml in a new buffer and then records it as a
		/// relationship of ParentBuf and as a content type. The buffer that was current on entry is
		/// current again on a true return. If allocation fails, it returns false early, and
		/// TotalXmlBufs has already been incremented by then.
		/// </summary>
		internal bool WriteXmlStylesheet(tc.ClsRtfOut rtf,int ParentBuf)  
		{
			string Prefix;
			int SaveBuf;  
			string ID;

			SaveBuf = rtf.CurXmlBuf;

			// The table must grow before BufIdx is taken, otherwise XmlBuf[TotalXmlBufs] could be
			// past the end of the array.
			if(rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
				ExpandXmlBufTable(rtf);

			int BufIdx = rtf.TotalXmlBufs;
			rtf.TotalXmlBufs++;
  
			rtf.XmlBuf[BufIdx] = new tc.ClsXmlBuf();  
			rtf.XmlBuf[BufIdx].IsOpen = false;
			rtf.XmlBuf[BufIdx].type = 8;    
			rtf.XmlBuf[BufIdx].HiComp = true;
			rtf.XmlBuf[BufIdx].compress = true;
			rtf.XmlBuf[BufIdx].name = "word/styles.xml";  
  
			if(!AllocXmlBuf(rtf,BufIdx,5000))
				return false;

			SwitchXmlBuf(rtf,BufIdx);
			WriteXmlText(rtf,"<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
			OpenXmlBlock(rtf,"w:styles",false);
			WriteXmlText(rtf,"xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" ");
			WriteXmlText(rtf,"xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" ");
			WriteXmlText(rtf,">");

			if(OpenXmlBlock(rtf,"w:docDefaults",true))  
			{  
				if(OpenXmlBlock(rtf,"w:rPrDefault",true))  
				{  
					if(OpenXmlBlock(rtf,"w:rPr",true))  
					{  
						WriteXmlTypeFace(rtf,e.TerFont[0].TypeFace);

						// TwipsSize / 10 is written as w:sz, which is in half-points. For example,
						// 240 twips (12pt) gives 24. Sizes under 10 twips give 0, so no size tag
						// is written and Word's default applies.
						if((e.TerFont[0].TwipsSize / 10) > 0) 
						{
							WriteXmlTagInt(rtf,"w:sz","w:val",(e.TerFont[0].TwipsSize / 10),true);  
							WriteXmlTagInt(rtf,"w:szCs","w:val",(e.TerFont[0].TwipsSize / 10),true);  
						}
  
						CloseXmlBlock(rtf,"w:rPr");  
					}  
					CloseXmlBlock(rtf,"w:rPrDefault");  
				}  
  
				if(OpenXmlBlock(rtf,"w:pPrDefault",true))  
				{  
					if(OpenXmlBlock(rtf,"w:pPr",true))  
						CloseXmlBlock(rtf,"w:pPr");  
					CloseXmlBlock(rtf,"w:pPrDefault");  
				}  
				CloseXmlBlock(rtf,"w:docDefaults");  
			}  
  
			for(int i=0; i < e.TotalSID; i++)  
			{  
				if(OpenXmlBlock(rtf,"w:style",false))  
				{  
					WriteXmlTagStr(rtf,"","w:type",(e.StyleId[i].type == 2) ? "paragraph" : "character",false);
		  
					// Only the "normal" and "Default Paragraph Font" styles are flagged as
					// defaults. The comparison ignores case.
					if(strcmpi(e.StyleId[i].name,"normal") == 0 || strcmpi(e.StyleId[i].name,"Default Paragraph Font") == 0) 
						WriteXmlTagInt(rtf,"","w:default",1,false);

					Prefix = MakeXmlStyleId(rtf,i);
					WriteXmlTagStr(rtf,"","w:styleId",Prefix,false);
					WriteXmlText(rtf,">");

					string name = MakeXmlStyleName(rtf,i);
					WriteXmlTagStr(rtf,"w:name","w:val",name,true);

					// Style 0 never gets w:basedOn. A style that names itself or a negative index
					// is skipped, so that no self-reference or invalid id is emitted.
					if( i > 0 && e.StyleId[i].BasedOn != i  &&
						e.StyleId[i].BasedOn >= 0 && strcmpi(e.StyleId[i].name,"Default Paragraph Font") != 0) 
					{  
						Prefix = MakeXmlStyleId(rtf,e.StyleId[i].BasedOn);
						WriteXmlTagStr(rtf,"w:basedOn","w:val",Prefix,true);
					}  
					  
					// w:next is only written for non-character styles, and only when the target is
					// in range and is a paragraph style.
					if( i > 0 && e.StyleId[i].type != e.STYLE_CHARACTER  && e.StyleId[i].next != i) 
					{  
						int idx2 = e.StyleId[i].next;
						if(idx2 >= 0 && idx2 < e.TotalSID && e.StyleId[idx2].type == e.STYLE_PARAGRAPH) 
						{
							Prefix = MakeXmlStyleId(rtf,e.StyleId[i].next);
							WriteXmlTagStr(rtf,"w:next","w:val",Prefix,true);
						}
					}  
					  
					if(e.StyleId[i].type == e.STYLE_PARAGRAPH) 
						WriteXmlStyleParaProps(rtf,i);  
  
					WriteXmlStyleRunProps(rtf,i);  
  
					CloseXmlBlock(rtf,"w:style");  
				} 
			}  
  
			// This fixed "Normal Table" style uses 108 twips for the left and right cell margins
			// and 0 for top and bottom, with no table indent.
			if(OpenXmlBlock(rtf,"w:style",false))  
			{  
				WriteXmlTagStr(rtf,"","w:type","table",false);  
				WriteXmlTagStr(rtf,"","w:default","1",false);  
				WriteXmlTagStr(rtf,"","w:styleId","TableNormal",false);  
				WriteXmlText(rtf,">");  
  
				WriteXmlTagStr(rtf,"w:name","w:val","Normal Table",true);  
  
				if(OpenXmlBlock(rtf,"w:tblPr",true))  
				{  
					WriteXmlTagInt(rtf,"w:tblInd","w:w",0,false);  
					WriteXmlTagStr(rtf,null,"w:type","dxa",true);  
  
					if(OpenXmlBlock(rtf,"w:tblCellMar",true))  
					{  
						WriteXmlTagInt(rtf,"w:top","w:w",0,false);  
						WriteXmlTagStr(rtf,null,"w:type","dxa",true);  
						  
						WriteXmlTagInt(rtf,"w:left","w:w",108,false);  
						WriteXmlTagStr(rtf,null,"w:type","dxa",true);   
  
						WriteXmlTagInt(rtf,"w:bottom","w:w",0,false);  
						WriteXmlTagStr(rtf,null,"w:type","dxa",true);   
  
						WriteXmlTagInt(rtf,"w:right","w:w",108,false);  
						WriteXmlTagStr(rtf,null,"w:type","dxa",true);   
						  
						CloseXmlBlock(rtf,"w:tblCellMar");  
					}  
					CloseXmlBlock(rtf,"w:tblPr");  
				}  
  
				CloseXmlBlock(rtf,"w:style");  
			}
			
			CloseXmlBlock(rtf,"w:styles");  
  
			// A RelBuf of 0 means the parent has no relationship buffer, so no relationship is
			// added. The id "rId" + BufIdx stays unique because buffer indices are unique.
			if(rtf.XmlBuf[ParentBuf].RelBuf > 0)  
			{  
				ID = string.Format("rId{0}",BufIdx);  
				SwitchXmlBuf(rtf,rtf.XmlBuf[ParentBuf].RelBuf);  
				AddRelationship(rtf,ID,
					"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles","styles.xml");  
			}  
  
			AddContentType(rtf,"/word/styles.xml","application/vnd.openxmlformats-officedocument.wordprocessingml.styles+xml");  
  
			SwitchXmlBuf(rtf,SaveBuf);  
			return true;
		}

		/// <summary>
		/// WriteXmlTable writes the table found at the nesting level under ParentCell, running from
		/// BegLine to EndLine. Cells are opened lazily and closed whenever the cell or row id
		/// changes between lines. It returns true, with nothing written, if no cell exists at that
		/// level.
		/// </summary>
		internal bool WriteXmlTable(tc.ClsRtfOut rtf,
			int BegLine,
			int EndLine,
			int ParentCell,
			int ParaFID)
		{
			int level = 0;
			int row;
			int curcell=0;
			int CurRow = -1;
			int CurCell = -1;
			int BegRange = BegLine;
			// This fixed array holds up to 300 column widths, which SetXmlColSpan fills from the
			// first row.
			int [] width = new int [300];
			int TopLevelCell;

			int id = e.text[BegLine].cid;	
			if(ParentCell == 0)  
			{
				if(e.cell[id].level == 0) 
				{
					TopLevelCell = id;			
				}
				else 
					TopLevelCell = LevelCell(0,BegLine);
			}			
			else 
			{
				level = e.cell[ParentCell].level+1;			
				TopLevelCell = LevelCell(level,BegLine);				
			}			
			if(TopLevelCell == 0)
				return true;

			row = e.cell[TopLevelCell].row;  
			int FirstRow = row;
			
			OpenXmlBlock(rtf,"w:tbl",true);  

			// The grid and the table properties are taken only from the first row. Later rows are
			// written against these same widths.
			SetXmlColSpan(row,out int cells,width,out int cols);

			int TotalWidth = 0;
			int TablePos = 0;

			for(int i = 0; i < cells; i++)
				TotalWidth += width[i];
			WriteXmlRowProps(rtf,row,TablePos,TotalWidth,cells,width,cols,true,false,false);
			  
			if(OpenXmlBlock(rtf,"w:tblGrid",true))
			{  
				for(int i=0; i < cells; i++)
					WriteXmlTagInt(rtf,"w:gridCol","w:w",width[i],true);  
				CloseXmlBlock(rtf,"w:tblGrid");  
			}

			int linecnt = BegLine;
			for(;linecnt <= EndLine; linecnt++)  
			{  
				id = e.text[linecnt].cid;
				if(e.cell[id].level != level) 
					id = LevelCell(level,linecnt);
				if(id == 0) 
					break;  

				curcell = id;
				row = e.cell[curcell].row;

				if(linecnt > BegLine)  
				{  
					//  Close any open cell.  
					if(CurCell != curcell) 
					{  
						int last;

						last = linecnt - 1;
						//  Do not include trailing end-cell chars and end-table chars.  
						if(LineInfo(last,(int) LI.TABLEEND))  
							last = last - 1;

						WriteXmlRange(rtf,rtf.CurXmlBuf,BegRange,0,last,e.text[last].len,ParaFID,LevelCell(level,BegRange));  

						// A w:tc must end with a paragraph. An empty one is added unless the range
						// already ended with this level's cell mark.
						if(!(LineInfo(last,(int) LI.CELLEND) && e.cell[e.text[last].cid].level == level))
						{
							if(OpenXmlBlock(rtf,"w:p",true))  
							{  
								if(OpenXmlBlock(rtf,"w:r",true))  
									CloseXmlBlock(rtf,"w:r");  
								CloseXmlBlock(rtf,"w:p");  
							}  
						}
						CloseXmlBlock(rtf,"w:tc");  
						CurCell = -1;  
					}  
					//  Close any open row.  
					if(CurRow != row) 
					{  
						CloseXmlBlock(rtf,"w:tr");  
						CurRow = -1;  
					}  
				}  
  
				//  Open any child row, or new row.  
				if(linecnt <= EndLine)  
				{  
					if(CurRow == -1) 
					{  
						OpenXmlBlock(rtf,"w:tr",true);  
						WriteXmlRowProps(rtf,row,FirstRow,TotalWidth,cells,width,cols,false,true,false);  
						WriteXmlRowProps(rtf,row,FirstRow,TotalWidth,cells,width,cols,false,false,true);  
						CurRow = row;  
					}  
					//  Open any child cell, or new cell.  
					if(CurCell == -1) 
					{  
						OpenXmlBlock(rtf,"w:tc",true);  
						WriteXmlCellProps(rtf,curcell);  
						CurCell = curcell;  
						BegRange = linecnt;  
					}   
				}  
			}  
  
			//  Close any open cell.  
			if(CurCell != -1)
			{  
				int last;
  
				last = linecnt - 1;
				//  Do not include trailing end-cell chars and end-table chars.  
				if (LineInfo(last, (int)LI.TABLEEND))
					last = last - 1;
				WriteXmlRange(rtf,rtf.CurXmlBuf,BegRange,0,last,e.text[last].len,ParaFID,LevelCell(level,BegRange));  

				CloseXmlBlock(rtf,"w:tc");  
			}  
  
			//  Close any open row.  
			if(CurRow != -1) 
				CloseXmlBlock(rtf,"w:tr");  
  
			CloseXmlBlock(rtf,"w:tbl");  
			return true;
		}

		//  Append a tag to the xml buffer.
		internal bool WriteXmlTag(tc.ClsRtfOut rtf,string TagName,bool EndTag)  
		{
			//  Generate the relevant tag.  
			string str = "";
			if(TagName != null && TagName.Length > 0)
			{
				str = "<";
				str += TagName;
				if(!EndTag)
					str += " ";
			}
			if (EndTag)
				str += "/>";

			//  Append the tag to the buffer.  
			WriteXmlText(rtf,str);  
			return true;
		}

		//  Append a tag with attribute to the xml buffer.  
		//  val is true/false.  This will be converted to XML literals 
		//  true/false.
		internal bool WriteXmlTagBool(tc.ClsRtfOut rtf,
			string TagName,
			string AttribName,
			bool val,
			bool EndTag = false)
		{

			//  Generate the relevant tag.  
			string str = "";

			if (TagName != null && TagName.Length > 0)
			{
				str = "<";
				str = str + TagName + " ";
			}
			if (AttribName != null && AttribName.Length > 0)
			{
				bool AttribValSet = true;

				//  For an on/off flag, we do not need the attribute
				//  val if it is true.
				if (strcmpi(AttribName, "w:val") == 0)
				{
					if (val)
						AttribValSet = false;
				}
				if (AttribValSet)
				{
					string temp = string.Format("{0}=\"{1}\" ", AttribName, (val) ? "true" : "false");
					str += temp;
				}
			}
			if (EndTag)
				str += "/>";

			//  Append the tag to the buffer.  
			WriteXmlText(rtf,str);  

			return true;
		}

		internal bool WriteXmlTagInt(tc.ClsRtfOut rtf,
			string TagName,
			string AttribName,
			int val,
			bool EndTag = false)
		{

			//  Generate the relevant tag.  
			string str = "";

			if (TagName != null && TagName.Length > 0)
			{
				str = "<";
				str = str + TagName + " ";
			}
			if (AttribName != null && AttribName.Length > 0)
			{
				string temp = string.Format("{0}=\"{1}\" ", AttribName, val);
				str += temp;
			}
			if (EndTag)
				str += "/>";

			//  Append the tag to the buffer.  
			WriteXmlText(rtf,str);  

			return true;
		}

		//  Append a tag with attribute to the xml buffer.  
		internal bool WriteXmlTagStr(tc.ClsRtfOut rtf,
			string TagName,
			string AttribName,
			string val,
			bool EndTag = false)
		{
			//  Generate the relevant tag.  
			string str = "";

			if (TagName != null && TagName.Length > 0)
			{
				str = "<";
				str = str + TagName + " ";
			}

			if (AttribName != null && AttribName.Length > 0)
			{
				// The value is escaped before it is placed inside double quotes.
				string trans_string = XlateXmlString(rtf,val);
				string temp = string.Format("{0}=\"{1}\" ", AttribName, trans_string);
				str += temp;
			}
			if (EndTag)
				str += "/>";

			//  Append the tag to the buffer.  
			WriteXmlText(rtf,str);  
			return true;
		}

		//  Append a literal string to the xml buffer.
		//  The string is converted to UTF-8.
		internal bool WriteXmlText(tc.ClsRtfOut rtf,string text)
		{
			// The text is pushed byte by byte, so callers must pass complete fragments. If
			// PutXmlByte fails, the function returns early and the FORMATCHANGE|WRITEXML flags
			// stay set.
			byte[] bytes = new UTF8Encoding().GetBytes(text);
			int iLimit = bytes.Length;
			if(iLimit > 0)
			{
				rtf.flags |= ((int) GFLAG.FORMATCHANGE|(int) GFLAG.WRITEXML);
				for(int i = 0; i < iLimit; i++)
				{
					if(!PutXmlByte(rtf,bytes[i]))
						return false;
				}
				rtf.flags = tc.ResetUintFlag(ref rtf.flags,((int) GFLAG.FORMATCHANGE|(int) GFLAG.WRITEXML));
			}
			return true;
		}

		//  Create the toplevel _rels/.rels buffer.  This buffer
		//  is created always, whether or not any relationship
		//  has been added.
		internal bool WriteXmlTopRels(tc.ClsRtfOut rtf)
		{

			int SaveBuf = rtf.CurXmlBuf;

			if(rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
				ExpandXmlBufTable(rtf);

			int BufIdx = rtf.TotalXmlBufs;
			rtf.TotalXmlBufs++;
  
			rtf.XmlBuf[BufIdx] = new tc.ClsXmlBuf();
			// This buffer stays open, unlike the part buffers, so that later relationships can be
			// appended. XmlWrite closes "Relationships" at the end.
			rtf.XmlBuf[BufIdx].IsOpen = true;
			rtf.XmlBuf[BufIdx].type = XMLTYPE_RELS;    
			rtf.XmlBuf[BufIdx].HiComp = true;
			rtf.XmlBuf[BufIdx].compress = true;
			rtf.XmlBuf[BufIdx].name = "_rels/.rels";
  
			if(!AllocXmlBuf(rtf,BufIdx,5000))
				return false;

			SwitchXmlBuf(rtf,BufIdx);

			WriteXmlText(rtf,"<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
			OpenXmlBlock(rtf,"Relationships",false);
			WriteXmlText(rtf,"xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\" ");
			WriteXmlText(rtf,">");

			// These three fixed ids must not collide with any other ids used in _rels/.rels.
			AddRelationship(rtf,"rId3",
				"http://schemas.openxmlformats.org/officeDocument/2006/relationships/extended-properties",
				"docProps/app.xml");  
  
			AddRelationship(rtf,"rId2",
				"http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties",
				"docProps/core.xml");  

			AddRelationship(rtf,"rId1",
				"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument",
				"word/document.xml");  

			SwitchXmlBuf(rtf,SaveBuf);
			return true;
		}

		//	Write out the typeface in formatting properties
		//	This function is shared by the stylesheet for
		//	defaults, and the document for font changes.  
		internal bool WriteXmlTypeFace(tc.ClsRtfOut rtf,string typeface)  
		{
			if(typeface != null && typeface.Length != 0)
			{
				WriteXmlTagStr(rtf,"w:rFonts","w:ascii",typeface,false);
				WriteXmlTagStr(rtf,"","w:eastAsia",typeface,false);
				WriteXmlTagStr(rtf,"","w:hAnsi",typeface,false);
				WriteXmlTagStr(rtf,"","w:cs",typeface,true);
			}  
			return true;
		}

		//	Write the watermark into the current document buffer, once per buffer.
		internal bool WriteXmlWatermark(tc.ClsRtfOut rtf)  
		{
			int curbuf = rtf.CurXmlBuf;
    
			if(e.WmParaFID > 0)  
			{
				//	Only document buffers take the watermark
				if(rtf.XmlBuf[curbuf].type != XMLTYPE_DOCUMENT) 
					return true;

				// The flag is per buffer, so each document buffer receives the shape at most once.
				if(rtf.XmlBuf[curbuf].WatermarkWritten) 
					return true;

				if(OpenXmlBlock(rtf,"w:r",true)) 
				{
					WriteXmlShape(rtf,-1,e.WmParaFID);
					rtf.XmlBuf[curbuf].WatermarkWritten = true;
					CloseXmlBlock(rtf,"w:r"); 
				}
			} 
			return true;
		} 

		internal bool WriteXmlWebSettings(tc.ClsRtfOut rtf,int ParentBuf)
		{
			int SaveBuf;  
			string ID;  

			SaveBuf = rtf.CurXmlBuf;

			if(rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
				ExpandXmlBufTable(rtf);
  
			int BufIdx = rtf.TotalXmlBufs;
			rtf.TotalXmlBufs++;
  
			rtf.XmlBuf[BufIdx] = new tc.ClsXmlBuf();  
			rtf.XmlBuf[BufIdx].IsOpen = false;
			// Type 8 here is the same buffer type used for styles.xml.
			rtf.XmlBuf[BufIdx].type = 8;
			rtf.XmlBuf[BufIdx].HiComp = true;
			rtf.XmlBuf[BufIdx].compress = true;
			rtf.XmlBuf[BufIdx].name = "word/webSettings.xml";  
  
			if(!AllocXmlBuf(rtf,BufIdx,5000))
				return false;

			SwitchXmlBuf(rtf,BufIdx);

			WriteXmlText(rtf,"<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
			OpenXmlBlock(rtf,"w:webSettings",false);
			WriteXmlText(rtf,"xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" ");
			WriteXmlText(rtf,"xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" ");
			WriteXmlText(rtf,">");

			CloseXmlBlock(rtf,"w:webSettings");  
  
			if(rtf.XmlBuf[ParentBuf].RelBuf > 0)  
			{  
				ID = String.Format("rId{0}",BufIdx);
				SwitchXmlBuf(rtf,rtf.XmlBuf[ParentBuf].RelBuf);  

				AddRelationship(rtf,ID,
					"http://schemas.openxmlformats.org/officeDocument/2006/relationships/webSettings","webSettings.xml");  
			}  
  
			AddContentType(rtf,"/word/webSettings.xml","application/vnd.openxmlformats-officedocument.wordprocessingml.webSettings+xml");
  
			SwitchXmlBuf(rtf,SaveBuf);  
			return true;
		} 

		//	Takes a list text character string and gives back an XML numbering type string.
		//	The first character holds the length of the text that follows.
		//	NOTE: Word uses a "%" followed by a single binary (%9 for example) for substituting
		//	numbers like "17.", "VII.", and "(a)".
		internal string XlateXmlListText(tc.ClsRtfOut rtf,char [] cListText)  
		{
			int len;
			int i,j;

			// XlateXmlListText: the loop reads up to index len, so cListText must hold at least
			// len+1 elements.
			len = cListText[0];

			// Each source character yields at most two output characters, so twice the input
			// length always has room for the translation.
			char[] Xlated = new char[cListText.Length * 2];

			i = 0;
			j = 0;
			while(i < len) 
			{  
				if(cListText[i+1] <= 8) 
				{
					Xlated[j] = '%';
					j++;
					Xlated[j] = (char) ('1'+cListText[i+1]);
				}
				else 
					Xlated[j] = (char) cListText[i+1];
				i++;
				j++;
			}

			return new string(Xlated,0,j);
		} 

		internal string XlateXmlNumType(tc.ClsRtfOut rtf,int NumType)  
		{
			string attrib = "decimal";

			if(NumType == e.LVL0_BULLET)
				return "bullet";
			if(NumType == e.LVL0_ARABIC) 
				return "decimal";
			if(NumType == e.LVL0_ROMANU) 
				return "upperRoman";
			if(NumType == e.LVL0_ROMANL) 
				return "lowerRoman";
			if(NumType == e.LVL0_ALPHAU) 
				return "upperLetter";
			if(NumType == e.LVL0_ALPHAL) 
				return "lowerLetter";
			if(NumType == e.LVL0_ORDINAL)
				return "ordinal";
			if(NumType == e.LVL0_CARDTEXT)
				return "cardinalText";
			if(NumType == e.LVL0_ORDTEXT)
				return "ordinalText";
			if(NumType == e.LVL0_HEBREW)
				return "hebrew1";
			if(NumType == 16)
				return "japaneseLegal";
			if(NumType == 26)
				return "chineseCounting";
			if(NumType >= 37 && NumType <= 40)
				return "chineseCounting";

			// Maybe pln is what Word means by a leading zero.

			if(NumType == e.LVL0_ZERO) 
				return "decimalZero";
			if(NumType == e.LVL0_NONE) 
				return "none";
			return attrib;
		} 

		internal string XlateXmlString(tc.ClsRtfOut rtf,string str)  
		{
			// Only <, >, & and the double quote are replaced, which is enough for both element
			// text and double-quoted attributes. The string is built by repeated concatenation, so
			// the cost grows quadratically with length.
			string temp="";

			int len = str.Length;

			for(int i=0; i < len; i++) 
			{  
				char c = str[i];
				if(c == '<') 
					temp += "&lt;";  
				else if(c == '>') 
					temp += "&gt;";
				else if(c == '&') 
					temp += "&amp;";  
				else if(c == '\"') 
					temp += "&quot;";  
				else
					temp += c;
			}  
			return temp;  
		} 

		//	Checks that the given line begins a paragraph and returns the line that ends
		//	the paragraph, or -1 if the line does not begin one.
		//	At the same time, the font of the paragraph mark is determined.
		internal int XmlParaBegins(tc.ClsRtfOut rtf,int BegLine, out int ParaFont)
		{
			bool ParaStart = false;
			int CurLine = -1;
			ParaFont = 0;

			// A paragraph starts at line 0, after a section or paragraph end, or on a table-end
			// line.
			if(BegLine == 0)  // First line in file is ParaStart
				ParaStart = true;
			else if(True(e.text[BegLine-1].flags & ((int)LI.SECTEND | (int)LI.PARAEND)))  // Previous is ParaEnd
				ParaStart = true;
			else if(True(e.text[BegLine].flags & (int)LI.ENDTABLE)) 			// Table is ParaStart
				ParaStart = true;

			if(!ParaStart)
				return -1;

			int FirstLine=BegLine;
			for(;FirstLine < e.TotalLines;FirstLine++)  // Find the ending characrer
			{
				if(True(e.text[FirstLine].flags & ((int)LI.SECTEND | (int)LI.PARAEND)))  
				{
					break;
				}
			}
			// If no end mark exists, the last line stands in as the paragraph end.
			if(FirstLine >= e.TotalLines)  // If not found, take last text position.
				FirstLine = e.TotalLines - 1;

			CurLine = FirstLine;

			char [] pText = e.text[CurLine].txt;

			ushort [] pCfmt = OpenCfmt(CurLine);

			int pLen = e.text[CurLine].len;

			int j;
			for(j=pLen-1; j >= 0; j--)  
				if(pText[j] == e.ParaChar || pText[j] == e.CellChar) 
					break;
			// If no paragraph or cell mark is found, the font falls back to the last 0x14
			// character. If neither is present, ParaFont stays 0.
			if(j < 0)  // If not found, look for a field separator instead
			{
				j = pLen - 1;
				for(j=pLen-1;j >= 0;j--) 
					if(pText[j] == 0x14) 
						break;
			}
			if(j >= 0) 
				ParaFont = pCfmt[j];

			return CurLine;
		}

		//	Are there any end-paragraphs or cells without shape info?
		//	If so, we have to re-paginate to get shape info.
		internal bool XmlRepaginationNeeded()
		{
			for(int i=0;i < e.TotalLines; i++) 
			{
				//  Find the last valid text character, and check it for a paragraph mark.
				int len = e.text[i].len;

				if(len > 0) 
				{  
					char c = e.text[i].txt[len-1];  
					if(c == e.ParaChar || c == e.CellChar) 
					{  
						//  The format success flag is set if the paragraph can
						//  be completely renderered.  If the rendering is not complete, this generally
						//  means that we need to re-paginate with a larger rendering page to get the
						//  rest of the paragraph rendered.
						if (False(e.text[i].flags & (int)LI.FORMATSUCCESS))
							return true;
					}
				}
			}
			return false;
		}

		// Convenience function for swapping byte orders for document GUID.
		internal uint XmlReverseDWord(uint val)  
		{
			// Swap words.
			ushort a = (ushort) (val & 0xFFFF);
			// XmlReverseDWord reverses all four bytes, with the halves swapped and then the bytes
			// inside each half swapped. For example, 0x11223344 becomes 0x44332211.
			ushort b = (ushort)(uint)(val >> 16);

			// Swap bytes.
			byte c = (byte) (a & 0xFF);
			byte d = (byte)(a >> 8);
			a =(ushort) ((c <<8) | d);
  
			c = (byte) (b & 0xFF);
			d = (byte)(b >> 8);
			b =(ushort) ((c <<8) | d);

			// Return swapped DWORD.
			val = (uint)((a << 16)+b);  
			return val;
		}

		//	Begins a table.  The input is a beginning line.  Starting from there, the search
		//	runs forward over the lines of the table at the given level, within the same
		//	paragraph fragment.  The last line of the table is returned, or -1 if the line
		//	does not begin a table at this level.
		internal int XmlTableBegins(tc.ClsRtfOut rtf,
			int BegLine,
			int ParentCell,
			int ParaFID)
		{
			int ParentLevel;
			int id;
			int myrow,LastRow;
			int LastCell;

			id = e.text[BegLine].cid;
			if(id == 0 || id == ParentCell)  // Pointed at rtf-fail zone or at parent cell
				return -1;

			if(ParentCell == 0)  
				ParentLevel = 0;
			else 
				ParentLevel = e.cell[ParentCell].level + 1;

			if(e.cell[id].level < ParentLevel)  // Actually at a higher level table
				return -1;

			myrow = e.cell[id].row;
			int TotalWidth = GetXmlRowWidth(rtf,myrow);

			// This is the parent cell's own level, one below ParentLevel. Reaching a line at that
			// level means the nested table has ended.
			int TableCell = e.cell[ParentCell].level;

			LastCell = id;
			LastRow =  myrow;

			int cnt = BegLine+1;
			for(; cnt < e.TotalLines; cnt++) 
			{  
				if(e.text[cnt].fid != ParaFID) 
					break;  // Before the correct para fragment

				id = e.text[cnt].cid;
				if((ParentCell == 0 && id == 0) ||  (ParentCell > 0 && e.cell[id].level == TableCell)) 
					break;

				if(e.cell[id].level == ParentLevel && LineInfo(cnt,(int)LI.TABLEEND)) 
				{  
					LastCell = id;
					LastRow = e.cell[id].row;
				}

				id = LevelCell(ParentLevel,cnt);
				if(id == 0) 
					continue;

				LastRow = e.cell[id].row;
			}
			// The loop stops one line past the table, so the result is the last line that still
			// belongs to it.
			cnt--;   // Line is not indx+1;
			return cnt;  
		}

		//-----------------------------------------------------------------------
		//	XmlWrite()
		//-----------------------------------------------------------------------
		//	Writes the given range of the document as a docx package.
		internal bool XmlWrite(tc.ClsRtfOut rtf,int WriteBegRow,int WriteBegCol,int WriteEndRow,int WriteEndCol)  
		{
			//	The xml buffers take over the output buffer pointers.
			//	We need to save and restore them.
			System.IO.BinaryWriter SaveBFile;
			int SaveOutput;
			byte[] SaveByteBuf;
			int SaveBufLen, SaveBufIndex;
			// Saved here because the XML buffers take over the output pointers. Restoring them
			// before DoZip lets the zip go to the real destination.
			SaveBFile = rtf.bFile;
			SaveOutput = rtf.output;
			SaveByteBuf = rtf.ByteBuf;
			SaveBufLen = rtf.BufLen; SaveBufIndex = rtf.BufIndex;

			rtf.output = 1; rtf.bFile = null; rtf.ByteBuf = null; rtf.BufLen = rtf.BufIndex = 0;
			rtf.TextLen = 0;  
			rtf.ByteText = new byte[1001];  

			//	Set-up document.  Clear the saved flags for all the headers/footers.
			int i;
			for(i=0;i < e.TotalSects;i++) 
			{
				e.TerSect1[i].hdr.saved = e.TerSect1[i].fhdr.saved = e.TerSect1[i].lhdr.saved = e.TerSect1[i].rhdr.saved = false;
				e.TerSect1[i].ftr.saved = e.TerSect1[i].fftr.saved = e.TerSect1[i].lftr.saved = e.TerSect1[i].rftr.saved = false;
			}  
			for(i=0; i < e.TotalStories;i++) 
				e.story[i].RtfId = 0;

			// The table starts small and grows through ExpandXmlBufTable. One spare slot is
			// allocated beyond MaxXmlBufs.
			rtf.MaxXmlBufs = 5;
			rtf.XmlBuf = new tc.ClsXmlBuf[rtf.MaxXmlBufs + 1];
			for(i=0;i < rtf.MaxXmlBufs+1;i++)
				rtf.XmlBuf[i] = new tc.ClsXmlBuf();
			rtf.TotalXmlBufs = 0; rtf.CurXmlBuf = -1;
			rtf.DrawObjectBeginLine = -1;
			
			// The main document and the content types must exist first, because the later parts
			// add relationships and content types to them.
			InitXmlMainDoc(rtf);
			InitXmlContentTypes(rtf);
			WriteXmlAppProps(rtf);
			WriteXmlCoreProps(rtf);
			WriteXmlTopRels(rtf);
			WriteXmlSettings(rtf,rtf.DocumentIdx);
			WriteXmlWebSettings(rtf,rtf.DocumentIdx);
			WriteXmlFontTable(rtf,rtf.DocumentIdx);
			WriteXmlStylesheet(rtf,rtf.DocumentIdx);
			WriteXmlNumbering(rtf,rtf.DocumentIdx);
    
			//	Range-based formatter.
			WriteXmlRange(rtf,rtf.DocumentIdx,WriteBegRow,WriteBegCol,WriteEndRow,WriteEndCol,0,0);

			//  field ending has been delayed.  If an open field still has not generated
			//  its final field-end portion, we need to do it now.
			if(rtf.FieldStatus != 0) 
				CheckXmlFieldEnd(rtf,-1,LFLAG.END);

			// Write the document properties from last section.
			int j = 0;
			// An empty document writes no section properties.
			if (e.TotalLines > 0)
			{
				j = GetSection(e.TotalLines - 1);
				WriteXmlSectProps(rtf, j);
			}

			//	Now write the comments data
			if(rtf.HasComments) 
				WriteXmlCommentData(rtf,rtf.DocumentIdx);

			//	Close any open buffers.
			for(i=0;i < rtf.TotalXmlBufs;i++) 
			{  
				if(rtf.XmlBuf[i].type == XMLTYPE_RELS && rtf.XmlBuf[i].IsOpen) 
				{  
					SwitchXmlBuf(rtf,i);  
					CloseXmlBlock(rtf,"Relationships");  
					rtf.XmlBuf[i].IsOpen = false;  
					continue;  
				}  
			}  

			if(rtf.FNoteIdx > 0) 
			{  
				SwitchXmlBuf(rtf,rtf.FNoteIdx);  
				CloseXmlBlock(rtf,"w:footnotes");  
				rtf.XmlBuf[rtf.FNoteIdx].IsOpen = false;  
			}  
  
			if(rtf.ENoteIdx > 0) 
			{  
				SwitchXmlBuf(rtf,rtf.ENoteIdx);  
				CloseXmlBlock(rtf,"w:endnotes");  
				rtf.XmlBuf[rtf.ENoteIdx].IsOpen = false;  
			}  
  
			SwitchXmlBuf(rtf,rtf.ContentIdx);  
			CloseXmlBlock(rtf,"Types");  
			rtf.XmlBuf[rtf.ContentIdx].IsOpen = false;  
  
			SwitchXmlBuf(rtf,rtf.DocumentIdx);  
			CloseXmlBlock(rtf,"w:body");  
			CloseXmlBlock(rtf,"w:document");  
			rtf.XmlBuf[rtf.DocumentIdx].IsOpen = false;  
  
			// All parts must be closed before compression, because the compressed data is final.
			CompressXmlBufs(rtf);  
  
			//	Done with buffer.  Clean up and store new values.  We must restore all of
			//	the buffer pointers switched so that the zip may be written.
			rtf.output = SaveOutput;
			rtf.bFile = SaveBFile;
			rtf.ByteBuf = SaveByteBuf;
			rtf.BufLen = SaveBufLen; rtf.BufIndex = SaveBufIndex;

			DoZip(rtf);

			return true;
		}
	}  // End class CXmo
}
