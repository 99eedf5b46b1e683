/*
 * Turns the drawing parts of a WordprocessingML document into state on the RTF reader's group
 * stack. Those parts are VML shapes, shape groups, pictures, text boxes, OLE objects and controls,
 * plus the package relationship entries. DoXmlPict is called on each start and end element: a
 * shape or group start pushes a copy of the current group level, and the matching end pops it.
 * Shapes inside a v:group map their coordinates through the group's coordorigin/coordsize, found
 * through XmlShape.parent while bit 262144 of XmgFlags2 is set. DoXmlRels fills rtf.rels, the
 * table DoXmlPict searches by r:id to find image, control and other part targets. Both methods
 * return true on every path.
 */
namespace SELVELOR
{
	internal partial class CXml:COp
	{

		/// <summary>
		/// Handles one drawing element, where begin is true for the start tag and false for the end
		/// tag. Branches for helper elements return early; everything else falls to the generic
		/// path at the end. That path covers v:shape, v:rect, v:oval, v:line, v:roundrect and
		/// v:image.
		/// </summary>
		internal bool DoXmlPict(tc.ClsRtf rtf,bool begin,string ele,int EleLen) 
		{ 
			string val;
			bool pcent;
			// g caches the current stack level and must be reassigned after every push or pop
			// below.
			int i,parent,g = rtf.GroupLevel;
			// grp refers to the same array as rtf.group, so once g is updated after a push, grp[g]
			// addresses the newly copied level.
			tc.StrRtfGroup[] grp= rtf.group; 

			// The end of w:pict or w:object is only consumed when the current level carries its
			// marker flag. It pops one level, never below zero, and lets CheckXmlGroupEnd close
			// the picture group.
			if (!begin && True(grp[g].XmgFlags & 524288) && XmlCmp(ele,EleLen,"w:pict")) { if (rtf.GroupLevel>0) rtf.GroupLevel--; CheckXmlGroupEnd(rtf,33554432,0,"pict"); return true; }
			if (!begin && True(grp[g].XmgFlags2 & 1) && XmlCmp(ele,EleLen,"w:object")) { if (rtf.GroupLevel>0) rtf.GroupLevel--; CheckXmlGroupEnd(rtf,33554432,0,"object"); return true; }
			// While bit 2048 of XmgFlags is set, every remaining element is ignored; only the two
			// end checks above still run.
			if (True(grp[g].XmgFlags & 2048)) return true;

			// wp:inline only marks the current shape as inline and opens no level.
			if (XmlCmp(ele,EleLen,"wp:inline")) { grp[g].XmlShape.IsInline = true; return true; }
			if (XmlCmp(ele,EleLen,"v:group")) 
			{
				if (!begin) 
				{ 
					// The in-group bit is cleared on the level being left before it is popped.
					tc.ResetUintFlag(ref grp[g].XmgFlags2, 262144);

					if (rtf.GroupLevel>0) rtf.GroupLevel--; 
					return true; 
				}

				// The push is guarded by MAX_RTF_GROUPS; when the stack is full, the group's
				// properties are written into the current level instead.
				if (rtf.GroupLevel+1<MAX_RTF_GROUPS) { rtf.GroupLevel++; rtf.group[rtf.GroupLevel]=rtf.group[rtf.GroupLevel-1].Copy(); g=rtf.GroupLevel; }
				grp[g].XmlShape.DistFromTextLeft = 180; grp[g].XmlShape.DistFromTextRight = 180; grp[g].XmlShape.BackColor = tc.CLR_WHITE_FORCE; grp[g].XmlShape.FillPattern = 1;
				if (XmlAttribQ(rtf,"style",out val)) GetXmlStyleProps(rtf,val);
				// The text before the first comma becomes CordX and the rest becomes CordY, so
				// "100,50" gives 100 and 50. With no comma, only CordX is set.
				if (XmlAttribQ(rtf,"coordorigin",out val)) { int lv=val.Length,i2; for (i2=0;i2<lv;i2++) if (val[i2]==',') break; string sv=val.Substring(0, i2); grp[g].XmlShape.CordX = ToInt(sv); if (i2<lv) grp[g].XmlShape.CordY = ToInt(val.Substring(i2+1)); }
				if (XmlAttribQ(rtf,"coordsize",out val)) { int lv=val.Length,i2; for (i2=0;i2<lv;i2++) if (val[i2]==',') break; string sv=val.Substring(0, i2); grp[g].XmlShape.CordWidth = ToInt(sv); if (i2<lv) grp[g].XmlShape.CordHeight = ToInt(val.Substring(i2+1)); }

				// A group nested in another group records the outer group's level as GroupParent,
				// and a top-level group records -1. The new level then becomes the parent of its
				// own children, with count starting at 0.
				if (True(grp[g].XmgFlags2 & 262144)) grp[g].XmlShape.GroupParent = grp[g].XmlShape.parent; else grp[g].XmlShape.GroupParent = -1;
				grp[g].XmlShape.parent = g;	grp[g].XmlShape.count = 0;
				grp[g].XmgFlags2 |= 262144;
				return true; 
			}
			// Elements that are not drawable shapes are handled here, and none of them reaches the
			// generic shape code below.
			if (!XmlCmp(ele,EleLen,"v:shape") && !XmlCmp(ele,EleLen,"v:rect") && !XmlCmp(ele,EleLen,"v:oval") && !XmlCmp(ele,EleLen,"v:line") && !XmlCmp(ele,EleLen,"v:roundrect") && !XmlCmp(ele,EleLen,"v:image")) 
			{
				if (!XmlCmp(ele,EleLen,"v:imagedata")) 
				{
					if (XmlCmp(ele,EleLen,"w10:wrap")) 
					{
						// Wrap settings are read only on the start tag and only when a type
						// attribute exists; otherwise the anchor attributes are not read either.
						if (!begin || !XmlAttribQ(rtf,"type", out val)) return true;
						if (strcmpi(val,"square")==0) tc.ResetUintFlag(ref grp[g].XmlShape.flags, DSEG_CLOSE);
						else if (strcmpi(val,"topAndBottom")==0) { tc.ResetUintFlag(ref grp[g].XmlShape.flags, DSEG_CLOSE); grp[g].XmlShape.flags |= 8192; }
						else if (strcmpi(val,"tight")==0) tc.ResetUintFlag(ref grp[g].XmlShape.flags, DSEG_CLOSE);
						// anchorx="page" clears the horizontal anchor bits, sets bit 1 and records
						// this level as the horizontal page group.
						if (XmlAttribQ(rtf,"anchorx",out val) && strcmpi(val,"page") == 0) { tc.ResetUintFlag(ref grp[g].XmlShape.flags, 1610612737); grp[g].XmlShape.flags |= 1; grp[g].HPageGroup = g; }
						if (XmlAttribQ(rtf,"anchory",out val) && strcmpi(val,"page") == 0) { tc.ResetUintFlag(ref grp[g].XmlShape.flags, 268435552); grp[g].XmlShape.flags |= 32; }
						return true; 
					}
					if (XmlCmp(ele,EleLen,"v:stroke") && begin) 
					{
						// Presence alone counts here: any endarrow value sets bit 1 and any
						// startarrow value sets bit 2 of flags2.
						if (XmlAttribQ(rtf,"endarrow",out val)) grp[g].XmlShape.flags2 |= 1;
						if (XmlAttribQ(rtf,"startarrow",out val)) grp[g].XmlShape.flags2 |= 2;
						return true; 
					}
					if (XmlCmp(ele,EleLen,"v:textbox")) 
					{
						if (!begin) return true;
						// A text box becomes shape type 202 with a 144-twip border margin. Its
						// paragraph state is rebuilt from defaults and style 0 before its own
						// style attribute is applied, so its text does not inherit the surrounding
						// paragraph.
						grp[g].XmlShape.ShapeType = 202; tc.ResetUintFlag(ref grp[g].XmlShape.flags, PARA_FRAME_OBJECT); grp[g].XmlShape.flags |= 128; grp[g].XmlShape.BorderMargin = 144; tc.ResetUintFlag(ref grp[g].XmgFlags, 262144); tc.ResetUintFlag(ref grp[g].XmgFlags, 8388608); tc.ResetUintFlag(ref grp[g].XmgFlags2, 4194304);
						SetRtfParaDefault(rtf,rtf.group);	
						InitGroupFromDocDefault(rtf);
						InitGroupFromStyle(rtf,0,2,true);
						if (XmlAttribQ(rtf,"style",out val)) GetXmlStyleProps(rtf,val);
						if (XmlAttribQ(rtf,"inset",out val)) 
						{
							int last;
							// Only the text before the first comma of inset becomes the border
							// margin; for "0.1in,0.05in" that is "0.1in".
							for (last=val.Length,i=0;i<last;i++)  if (val[i]==',') break;
							string s = val.Substring(0,i); 
							grp[g].XmlShape.BorderMargin = SizeToTwips(s, true, true, out pcent);
						}
						return true; 
					}

					// Text box content is delegated for both start and end tags.
					if (XmlCmp(ele,EleLen,"w:txbxContent")) { DoXmlTextBoxContent(rtf,begin); return true; }

					if (XmlCmp(ele,EleLen,"o:OLEObject")) 
					{
						int pictId,type=0,cnt;
						// Nothing is done on end tags or when bit 268435456 of e.TerFlags is set.
						if (!begin || True(e.TerFlags & 268435456)) return true;
						pictId=0;
						// ShapeID is matched case-insensitively against the shape ids recorded in
						// rtf.shape to find the picture already created for this object; without
						// one, the element is dropped.
						if (XmlAttribQ(rtf,"ShapeID",out val)) 
						{
							for (cnt=0;cnt<rtf.TotalXmlShapeIds;cnt++) if (strcmpi(rtf.shape[cnt].ShapeId , val)==0) break;
							if (cnt<rtf.TotalXmlShapeIds) pictId=rtf.shape[cnt].PictId;
						}
						if (pictId<=0) return true;

						type=1; if (XmlAttribQ(rtf,"ProgID",out val)) ; if (XmlAttribQ(rtf,"Type",out val)) ; if (XmlAttribQ(rtf,"DrawAspect",out val)) ; 
						if (!XmlAttribQ(rtf,"r:id",out val)) return true;
						UpdateXmlRels(rtf);
						for (cnt=0;cnt<rtf.TotalXmlRels;cnt++) if (strcmpi(rtf.rels[cnt].ResId , val)==0) break;
						if (cnt>=rtf.TotalXmlRels) return true;

						string target = rtf.rels[cnt].target;
						if ((type==2 && rtf.rels[cnt].external) || (GetXmlFileData(rtf.InputType,rtf.file,rtf.XmlBuf,rtf.BufLen,rtf.rels[cnt].target,out pcent)==null))
						{
							return true;
						}

						return true;
					}
					if (XmlCmp(ele,EleLen,"w:control")) 
					{
						int pictId=0,cnt;
						// A control is handled only on its start tag, and only when its w:shapeid
						// resolves to an existing picture.
						if (!begin || True(e.TerFlags & 268435456)) return true;
						if (XmlAttribQ(rtf,"w:shapeid",out val)) 
						{
							for (cnt=0;cnt<rtf.TotalXmlShapeIds;cnt++) if (strcmpi(rtf.shape[cnt].ShapeId , val)==0) break;
							if (cnt<rtf.TotalXmlShapeIds) pictId=rtf.shape[cnt].PictId;
						}
						if (pictId<=0) return true;
						// OcxPictId, OcxName and OcxCaption stay set while the control's own part
						// is parsed, so that parsing can use them.
						rtf.OcxPictId = pictId; if (XmlAttribQ(rtf,"w:name",out val)) { rtf.OcxName = rtf.OcxCaption = val; }
						if (XmlAttribQ(rtf,"r:id",out val))
						{
							int oldFile;
							UpdateXmlRels(rtf);
							for (cnt=0;cnt<rtf.TotalXmlRels;cnt++) if (strcmpi(rtf.rels[cnt].ResId , val)==0) break;
							if (cnt<rtf.TotalXmlRels)
							{
								string target = rtf.rels[cnt].target;
								// XmFile is switched to 6 for the inner part and restored
								// afterwards, so later elements are read in the caller's file
								// context.
								oldFile = rtf.XmFile; rtf.XmFile=6;
								ProcessXmlInnerFile(rtf, rtf.InputType, rtf.XmlInFile, rtf.XmlBuf, target, true);
								// If parsing the control part leaves OcxPictId at 0, the caption
								// is sent as plain text instead.
								if (rtf.OcxPictId == 0 && rtf.OcxCaption!=null && rtf.OcxCaption.Length > 0) SendXmlWideText(rtf, rtf.OcxCaption);
								rtf.XmFile = oldFile;
							}
						}
						// OcxPictId is reset so later content is not tied to this control.
						rtf.OcxPictId=0;
						return true; 
					}
					return true;
				}
				// Image data is loaded only on a start tag, only for shape types 75 and 201, and
				// only once per shape, since a PictId above 0 skips it.
				if (!begin || (grp[g].XmlShape.ShapeType!=75 && grp[g].XmlShape.ShapeType!=201) || grp[g].XmlShape.pic.PictId>0) return true;
				// adjust becomes true if either attribute is present; the other one then keeps its
				// default value here.
				int gain=19661,blacklevel=22938,cnt2;
				bool adjust=false;
				// A trailing 'f' is stripped before parsing, so "45875f" is read as 45875.
				if (XmlAttribQ(rtf,"gain",out val)) { int last=val.Length; if (last>0 && val[last-1]=='f') val=val.Substring(0, last-1); gain=ToInt(val); adjust=true;  }
				if (XmlAttribQ(rtf,"blacklevel",out val)) { int last=val.Length; if (last>0 && val[last-1]=='f') val = val.Substring(0, last-1); blacklevel=ToInt(val); adjust=true;  }
				
				if (!XmlAttribQ(rtf,"r:id",out val)) return true;
				// The relationship table is refreshed before the case-insensitive r:id lookup; an
				// unknown id loads nothing.
				UpdateXmlRels(rtf);
				for (cnt2=0;cnt2<rtf.TotalXmlRels;cnt2++) if (strcmpi(rtf.rels[cnt2].ResId , val)==0) break;
				if (cnt2>=rtf.TotalXmlRels) return true;
				byte[] data = GetXmlFileData(rtf.InputType,rtf.file,rtf.XmlBuf,rtf.BufLen,rtf.rels[cnt2].target,out pcent);
				if (data!=null) 
				{
					System.Drawing.Image img=null;
					// A decoding failure is swallowed, so img stays null and the shape gets no
					// picture id.
					try { 
						System.IO.MemoryStream tmpStream = new System.IO.MemoryStream(data);
						img = System.Drawing.Image.FromStream(tmpStream);
					}
					catch (System.Exception)
					{
					}

					if (img!=null) grp[g].XmlShape.pic.PictId = PictFromImage(img, 0, true, "");
				}
				if (grp[g].XmlShape.pic.PictId>0) 
				{ 
					int pictId=grp[g].XmlShape.pic.PictId; 
					// The raw bytes are kept on the picture entry and its file name is cleared.
					e.TerFont[pictId].PictData = data;
					e.TerFont[pictId].PictFile = null;
					// Brightness and contrast are applied only to watermark shapes, whose id
					// starts with WordPictureWatermark, and only when gain or blacklevel was
					// given.
					if (grp[g].XmlShape.IsWatermark && adjust)
					{
						ApplyPictureBrightnessContrast(pictId,gain,blacklevel);
						e.WmWashed=true;
					}
					SendXmlPicture(rtf,ref grp[g].XmlShape.pic); 
				}
				return true;
			}

			// On the end tag, DoXmlShapeEnd emits the shape from its own level before that level
			// is popped.
			if (!begin) 
			{ 
				DoXmlShapeEnd(rtf);	
				if (rtf.GroupLevel>0) rtf.GroupLevel--; g = rtf.GroupLevel;
				return true;
			}

			// The shape type is the number after the first "_t" in the type attribute, so
			// "#_x0000_t202" gives 202. Without "_t" it stays 0.
			int type2=0;
			if (XmlAttribQ(rtf,"type", out val))
			{
				string typestr=null;
				int pos = val.IndexOf("_t");
				if (pos >= 0) typestr=val.Substring(pos);
				if (typestr!=null && typestr.Length>2) type2 = ToInt(typestr.Substring(2));
			}
			if (rtf.GroupLevel+1<MAX_RTF_GROUPS) { rtf.GroupLevel++; rtf.group[rtf.GroupLevel]=rtf.group[rtf.GroupLevel-1].Copy(); g=rtf.GroupLevel; }
			// Inside a group, the first child is preceded by a level with ShapeType 0 that is
			// pushed and ended at once. The default position then maps the group origin into its
			// box: with CordX 100, width 2000 and CordWidth 1000, x becomes -200.
			if (True(grp[g].XmgFlags2 & 262144)) 
			{ 
				parent=grp[g].XmlShape.parent; 
				if (grp[parent].XmlShape.count==0) 
				{ 
					if (rtf.GroupLevel+1<MAX_RTF_GROUPS) { rtf.GroupLevel++; rtf.group[rtf.GroupLevel]=rtf.group[rtf.GroupLevel-1].Copy(); g=rtf.GroupLevel; }
					grp[g].XmlShape.ShapeType=0; 
					DoXmlShapeEnd(rtf);	
					if (rtf.GroupLevel>0) rtf.GroupLevel--;
					g = rtf.GroupLevel;
				}
				grp[g].XmlShape.x = MulDiv(-grp[parent].XmlShape.CordX, grp[parent].XmlShape.width, grp[parent].XmlShape.CordWidth); 
				grp[g].XmlShape.y = MulDiv(-grp[parent].XmlShape.CordY, grp[parent].XmlShape.height, grp[parent].XmlShape.CordHeight); 
			}

			// When the type is still unknown, a style height that converts to 0 makes the shape a
			// line (type 20).
			if (type2==0 && XmlAttribQ(rtf,"style",out val))
			{
				string varstyle=""; 
				if (ExtractStyleAttrib(val,"height",out varstyle)==true && SizeToTwips(varstyle, false, true, out pcent)==0) type2=20;
			}
			grp[g].XmlShape.FirstLine = grp[g].XmlShape.LastLine = -1;
			// v:oval or type 120 gives type 3, v:roundrect gives 2 and v:rect gives 1, all with
			// flag 512.
			if (XmlCmp(ele,EleLen,"v:rect") || XmlCmp(ele,EleLen,"v:roundrect") || XmlCmp(ele,EleLen,"v:oval") || type2==120) 
			{
				if (XmlCmp(ele,EleLen,"v:oval") || type2==120) grp[g].XmlShape.ShapeType=3;
				else if (XmlCmp(ele,EleLen,"v:roundrect")) grp[g].XmlShape.ShapeType=2;
				else grp[g].XmlShape.ShapeType=1;
				grp[g].XmlShape.flags |= 512;
			}
			else if (XmlCmp(ele,EleLen,"v:line") || type2==32 || type2==20 || type2==13)  
			{
				// Type 13 keeps its own number with flag 512; v:line and types 32 and 20 become
				// type 20 with flag 256.
				if (type2==13) { grp[g].XmlShape.ShapeType=type2; grp[g].XmlShape.flags |= 512; }
				else { grp[g].XmlShape.ShapeType=20; grp[g].XmlShape.flags |= 256; }
			}
			else if (type2==202)  { grp[g].XmlShape.ShapeType=type2; grp[g].XmlShape.flags |= 128; }
			else if (type2==75) 
			{
				// Inside a group, a picture keeps type 75 only when the group already has a
				// counted child.
				if (True(grp[g].XmgFlags2 & 262144)) { parent = grp[g].XmlShape.parent; if (grp[parent].XmlShape.count>0) grp[g].XmlShape.ShapeType=type2; } 
				else grp[g].XmlShape.ShapeType=type2;
				if (XmlCmp(ele,EleLen,"v:image")) 
				{ 
					// Crop values are read only when they end in '%', and are scaled by 1000, so
					// "10%" becomes 10000.
					if (XmlAttribQ(rtf,"cropleft",out val) && val.EndsWith("%")) { int last=val.Length; val=val.Substring(0 , last-1); grp[g].XmlShape.pic.CropLeft = ToInt(val)*1000; }
					if (XmlAttribQ(rtf,"cropright",out val) && val.EndsWith("%")) { int last=val.Length; val=val.Substring(0 , last-1); grp[g].XmlShape.pic.CropRight = ToInt(val)*1000; }
					if (XmlAttribQ(rtf,"croptop",out val) && val.EndsWith("%")) { int last=val.Length; val=val.Substring(0 , last-1); grp[g].XmlShape.pic.CropTop = ToInt(val)*1000; }
					if (XmlAttribQ(rtf,"cropbottom",out val) && val.EndsWith("%")) { int last=val.Length; val=val.Substring(0 , last-1); grp[g].XmlShape.pic.CropBot = ToInt(val)*1000; }
				}
			}
			else if (type2==201) grp[g].XmlShape.ShapeType=201;
			else if (type2>0) { grp[g].XmlShape.ShapeType=type2; grp[g].XmlShape.flags |= 512; }
			// Shapes outside any group get flag 16384 and 180 twips of distance from text on the
			// left and right.
			if (False(grp[g].XmgFlags2 & 262144)) { grp[g].XmlShape.flags |= 16384; grp[g].XmlShape.DistFromTextLeft=180; grp[g].XmlShape.DistFromTextRight=180; }
			grp[g].XmlShape.BackColor=tc.CLR_WHITE_FORCE; 
			grp[g].XmlShape.FillPattern=1; 
			// Non-picture shapes start with line width 15 and line flag 1024; strokeweight and
			// stroked below can override both.
			if (type2!=75) { grp[g].XmlShape.LineWdth=15; grp[g].XmlShape.flags |= 1024; }
			// Shapes read inside a table cell are marked with flag 16777216.
			if (e.RtfCurCellId > 0) grp[g].XmlShape.flags |= 16777216;
			if (XmlAttribQ(rtf,"id",out val)) { grp[g].XmlShape.ShapeId=val; grp[g].XmlShape.IsWatermark = val.StartsWith("WordPictureWatermark"); }
			if (XmlAttribQ(rtf,"style",out val)) GetXmlStyleProps(rtf,val);
			if (XmlAttribQ(rtf,"strokeweight",out val)) { grp[g].XmlShape.LineWdth = SizeToTwips(val, true, false, out pcent); if (grp[g].XmlShape.LineWdth>0) grp[g].XmlShape.flags |= 1024; }
			if (XmlAttribQ(rtf,"fillcolor",out val)) 
			{ 
				if (strcmpi(val,"auto")==0) grp[g].XmlShape.BackColor=tc.CLR_WHITE;
				else { grp[g].XmlShape.BackColor=ExtractHtmlColor2(val, out pcent, true); } 
				grp[g].XmlShape.FillPattern=1; 
			}
			if (XmlAttribQ(rtf,"strokecolor",out val)) 
			{ 
				if (strcmpi(val,"auto")==0) grp[g].XmlShape.LineColor = tc.CLR_BLACK; else grp[g].XmlShape.LineColor = ExtractHtmlColor(val); 
			}
			// For stroked and filled, a value starting with 'f' turns the feature off and any
			// other value turns it on.
			if (XmlAttribQ(rtf,"stroked",out val)) { if (val[0]=='f') tc.ResetUintFlag(ref grp[g].XmlShape.flags, 1024); else grp[g].XmlShape.flags |= 1024; }
			if (XmlAttribQ(rtf,"filled",out val)) grp[g].XmlShape.FillPattern = (val[0]=='f' ? 0 : 1);
			if (XmlAttribQ(rtf,"adj",out val)) 
			{ 
				// AdjVal1 comes from the text before the first comma, and AdjVal2 from everything
				// after it.
				int last=val.Length;
				for (i=0;i<last;i++)  if (val[i]==',') break;
				string s=val.Substring(0 , i);
				grp[g].XmlShape.AdjVal1 = SizeToTwips2(s, true, true, out pcent, false);
				if (i<last) grp[g].XmlShape.AdjVal2 = SizeToTwips2(val.Substring(i+1), false, true, out pcent, false);
			}

			// For lines, from and to give the endpoints. A missing from uses x,y, and a missing to
			// uses x+width,y+height.
			if (grp[g].XmlShape.ShapeType == 20) 
			{
				int minx,miny,maxx,maxy,i2;
				bool xflip,yflip;

				minx=maxx=0; miny=maxy=0;
				xflip=yflip=false; 

				if (!XmlAttribQ(rtf,"from",out val)) { minx=grp[g].XmlShape.x; miny=grp[g].XmlShape.y;}
				else 
				{
					string s;
					int last=val.Length;
					for (i=0;i<last;i++)  if (val[i]==',') break;
					s=val.Substring(0 , i);
					minx = SizeToTwips2(s, true, true, out pcent, false);
					// Inside a group, each coordinate is mapped as (v - CordX) * width /
					// CordWidth, then offset by the group's x or y when that group is itself
					// nested.
					if (True(grp[g].XmgFlags2 & 262144) && grp[g].XmlShape.parent<g) 
					{ 
						i2 = grp[g].XmlShape.parent; 
						minx = MulDiv(minx-grp[i2].XmlShape.CordX, grp[i2].XmlShape.width, grp[i2].XmlShape.CordWidth);
						if (grp[i2].XmlShape.GroupParent>=0) minx += grp[i2].XmlShape.x;
					}
					if (i<last) 
					{
						miny = SizeToTwips2(val.Substring(i+1), false, true, out pcent, false);
						if (True(grp[g].XmgFlags2 & 262144) && grp[g].XmlShape.parent<g) 
						{ 
							i2 = grp[g].XmlShape.parent; 
							miny = MulDiv(miny-grp[i2].XmlShape.CordY, grp[i2].XmlShape.height, grp[i2].XmlShape.CordHeight); 
							if (grp[i2].XmlShape.GroupParent>=0) miny += grp[i2].XmlShape.y;
						}	
					}
				}
				if (!XmlAttribQ(rtf,"to",out val)) { maxx=grp[g].XmlShape.x+grp[g].XmlShape.width; maxy=grp[g].XmlShape.y+grp[g].XmlShape.height; }
				else 
				{
					string s;
					int last=val.Length;
					for (i=0;i<last;i++)  if (val[i]==',') break;
					s = val.Substring(0 , i); 
					maxx = SizeToTwips2(s, true, true, out pcent, false);
					if (True(grp[g].XmgFlags2 & 262144) && grp[g].XmlShape.parent<g) 
					{ 
						i2 = grp[g].XmlShape.parent; 
						maxx = MulDiv(maxx-grp[i2].XmlShape.CordX, grp[i2].XmlShape.width, grp[i2].XmlShape.CordWidth); 
						if (grp[i2].XmlShape.GroupParent>=0) maxx += grp[i2].XmlShape.x;
					}
					if (i<last) 
					{ 
						maxy = SizeToTwips2(val.Substring(i+1), false, true, out pcent, false);
						if (True(grp[g].XmgFlags2 & 262144) && grp[g].XmlShape.parent<g) 
						{ 
							i2 = grp[g].XmlShape.parent; 
							maxy = MulDiv(maxy-grp[i2].XmlShape.CordY, grp[i2].XmlShape.height, grp[i2].XmlShape.CordHeight); 
							if (grp[i2].XmlShape.GroupParent>=0) maxy += grp[i2].XmlShape.y;
						}	
					} 
				}
				xflip = (True(grp[g].XmlShape.flags2 & 4));
				yflip = (True(grp[g].XmlShape.flags2 & 8));
				// Reversed endpoints are swapped and the flip bit toggled. For example, a from x
				// of 100 and a to x of 0 give x 0, width 100 and a toggled x flip.
				if (maxx<minx) { SwapInts(ref minx,ref maxx); xflip=!xflip; }
				if (maxy<miny) { SwapInts(ref miny,ref maxy); yflip=!yflip; }

				grp[g].XmlShape.x = minx; grp[g].XmlShape.width = maxx-minx; grp[g].XmlShape.y = miny; grp[g].XmlShape.height = maxy-miny;
				// Bits 4 and 8 of flags2 are cleared and rewritten from the final flip state.
				tc.ResetUintFlag(ref grp[g].XmlShape.flags2, 12);
				if (xflip) grp[g].XmlShape.flags2 |= 4; if (yflip) grp[g].XmlShape.flags2 |= 8;
			}
			// A text box with a height from 1 to 39 is dropped: its level is popped and the rest
			// of the element is skipped.
			if (grp[g].XmlShape.height>0 && grp[g].XmlShape.height<40 && grp[g].XmlShape.ShapeType==202) 
			{
				if (rtf.GroupLevel>0) rtf.GroupLevel--;
				g = rtf.GroupLevel;
				SkipXmlNode(rtf,ele);
			}
	
			return true; 
		}
		/// <summary>
		/// Each Relationship start tag that has both Id and Target appends one entry to rtf.rels.
		/// </summary>
		internal bool DoXmlRels(tc.ClsRtf rtf,bool begin,string ele,int EleLen) 
		{ 
			string val,val2; 
			string target2=null;
			int oldFile;
			if (begin && XmlCmp(ele,EleLen,"Relationship") && XmlAttribQ(rtf,"Id",out val) && XmlAttribQ(rtf,"Target",out val2))  
			{
				if (rtf.TotalXmlRels+1>rtf.MaxXmlRels) 
				{
					// Capacity grows to Total + Total/4 + 10, so a count of 40 gives 60. The array
					// is allocated one slot larger than that.
					rtf.MaxXmlRels = rtf.TotalXmlRels+(rtf.TotalXmlRels/4)+10;
					if (rtf.rels==null) rtf.rels = new tc.StrXmlRels[rtf.MaxXmlRels+1];
					else rtf.rels=ReAlloc(rtf.rels, rtf.MaxXmlRels+1);
				}
				
				rtf.rels[rtf.TotalXmlRels].ResId = val;
				rtf.rels[rtf.TotalXmlRels].external=false;
				if (XmlAttribQ(rtf,"TargetMode",out val)) if (strcmpi(val,"External")==0) rtf.rels[rtf.TotalXmlRels].external=true;
				// External targets are kept as they are. Otherwise a leading '/' or "../" is
				// removed, and any other path is prefixed with "word/", so "media/image1.png"
				// becomes "word/media/image1.png".
				if (rtf.rels[rtf.TotalXmlRels].external) rtf.rels[rtf.TotalXmlRels].target = val2; 
				else if (val2[0]=='/') rtf.rels[rtf.TotalXmlRels].target = val2.Substring(1); 
				else if (val2.StartsWith("../")) rtf.rels[rtf.TotalXmlRels].target = val2.Substring(3);
				else { rtf.rels[rtf.TotalXmlRels].target = "word/"; rtf.rels[rtf.TotalXmlRels].target += val2; }
				XlateHexChars(ref rtf.rels[rtf.TotalXmlRels].target);
				// A theme target is remembered and processed only after the entry has been
				// counted.
				if (rtf.rels[rtf.TotalXmlRels].target.IndexOf("word/theme/")>=0) target2 = rtf.rels[rtf.TotalXmlRels].target;
				if (XmlAttribQ(rtf,"Type",out val) && val.IndexOf("customXml")>=0) 
				{
					rtf.rels[rtf.TotalXmlRels].CustomXML=true;
					val2 = rtf.rels[rtf.TotalXmlRels].target;
					int last = val2.Length; 
					if (val2.EndsWith(".xml")) val2=val2.Substring(0 ,last-4);
					int i;
					// The properties part name puts "Props" before the trailing digits of the item
					// name, so "customXml/item1.xml" becomes "customXml/itemProps1.xml".
					for (i=val2.Length-1;i>=0;i--) if (val2[i]<'0' || val2[i]>'9') break;
					string sv = val2.Substring(i+1);
					val2=val2.Substring(0,i+1)+"Props"+sv+".xml";
					GetXmlFileItemAttrib(rtf, rtf.InputType, rtf.XmlInFile, rtf.XmlBuf, val2, "ds", "http://schemas.openxmlformats.org/officeDocument/2006/customXml", "ds:datastoreItem", "ds:itemID", out rtf.rels[rtf.TotalXmlRels].StoreItemId);
					// A missing ds:itemID is stored as an empty string rather than null.
					if(rtf.rels[rtf.TotalXmlRels].StoreItemId == null) 
					{
						rtf.rels[rtf.TotalXmlRels].StoreItemId = "";
					}
				}
				rtf.TotalXmlRels++; 
			}
			
			// The theme part is parsed with XmFile set to 8, and the previous value is restored
			// afterwards.
			if (target2!=null) { oldFile = rtf.XmFile; rtf.XmFile=8; ProcessXmlInnerFile(rtf, rtf.InputType, rtf.XmlInFile, rtf.XmlBuf, target2, true); rtf.XmFile = oldFile; }

			return true; 
		}

	}

}
