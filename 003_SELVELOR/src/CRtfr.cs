/*
 * Reads the body of an RTF shape group, one word at a time through GetRtfWord, until the group
 * that opened the shape closes. Position words and named shape properties (sn and sv pairs) are
 * written to the shape record of the shape's own group entry, gr[bshp].shape, and also to
 * e.ParaFrame when a frame index is available. The value read for "shapeType" or "pVerticies" sets
 * shpgrp, and shpgrp decides what happens next: a drawing frame is built through ImportRtfData,
 * the shape becomes a text box whose text ReadRtfShapeText reads, or the shape is dropped to type
 * 0. Nested pict groups go to ReadRtfPicture2, and object data read by ReadRtfObjBytes is turned
 * into an object by MakeRtfObject when the group closes. The group's end restores flags and
 * e.RtfParaFID and returns 0, while a failed word read returns 1 and a helper's nonzero error code
 * is returned as is.
 */
using System;using System.Collections.Generic;using System.ComponentModel;using System.Data;using System.Diagnostics;using System.Drawing;using System.Resources;using System.Runtime.InteropServices;using System.Windows.Forms;namespace SELVELOR{internal partial class CRtfr:COp{
//Called when {\shp} is encountered
internal int ReadRtfShape(tc.ClsRtf rtf)
{
// ix1 and iy1 keep the raw relLeft and relTop values, and ix2 and iy2 keep the relative extents
// worked out by relRight and relBottom; all four are passed to SetRtfPointsOrient when the group
// closes.
int erc=0,clvl;string[] ispt;int ix1=0,iy1=0,ix2=0,iy2=0;byte[] bdata=null;
int objsz=0,objtype=0;string strc,lpc;bool bFlipH=false,bFlipV=false,bSetPointerPara=false;
// par keeps the frame that was current on entry so it can be put back at the group's end. FillPat
// starts at 1 and drops to 0 once fFilled reads 0, which changes the pattern that later fillColor
// values store.
int lnwdth=20;int par=e.RtfParaFID;int FillPat=1;bool bLine=true;bool bShapeImported=false;
// These defaults mean no adjustment; the watermark path calls ApplyPictureBrightnessContrast only
// when either value differs from 0 or 65536.
int PictBrightness=0,PictContrast=65536;
Point[] spnt=null;int havs=0,havc=0;
int linkt=0;bool linkupd=false;int shpgrp=0;
tc.StrRtfGroup[] gr=rtf.group;int i;string sfld="";bool bColor=false;
bool bfill=false;int FBelowText=-1;
// The state of bit 32768 on entry is saved so that the group's end can put that bit back, whatever
// the shape did to it in between.
bool bOrgText=((rtf.flags & 32768)!=0);
bool bFrameSet=false;bool bLayoutInCell=false;bool bFillWhite=false;bool bFillColor=false;string AltText="";
// TextLn records the text line on entry; if exactly one line is added while the shape is read and
// the shape is not type 202, that new line is tagged with par at the end.
tc.StrRtfObject pobj;pobj=new tc.StrRtfObject();int TextLn=rtf.TextLine;bool SubPicture=false;Color TrpColor=Color.White;
// Crop values are kept as read, as fractions of 65536, until a pict group turns them into shape
// units.
int cropL=0;int cropR=0;int cropT=0;int cropB=0;
// Array values are split on all of these characters, so "8;2;(0,0);(100,50)" gives the tokens 8,
// 2, 0, 0, 100, 50.
char[] csplitchr=new char[]{';',',','(',')',' ','\r','\n'};
int ind;
if(par>0){
// The entry frame is kept only when the current group has bit 128 set, the frame has no shape type
// and it is not an object frame; otherwise par becomes 0, and the restores at the group's end then
// clear e.RtfParaFID.
if(((gr[rtf.GroupLevel].gflags & 128)==0)||(e.ParaFrame[par].ShapeType!=0)||((e.ParaFrame[par].flags & PARA_FRAME_OBJECT)!=0))
{
par=0;
}
}
// bshp is the group level of the shape itself; group ends at this level or deeper are passed over,
// and the first end below it finishes the shape.
int bshp=rtf.GroupLevel;
// When the text-flow bit is clear, bit 16384 is set on rtf.flags; a pict group is read only while
// that bit is set. When text flow is on, shapeType and pVerticies values go through the general
// property branch instead.
bool TxFlw=((gr[bshp].gflags & 65536)!=0);
bool InTab=gr[bshp].InTable;
if(!TxFlw){rtf.flags|=16384;}
tc.ResetUintFlag(ref rtf.flags1,4);
tc.ResetUintFlag(ref rtf.flags2,8);
//Set shape text box default values.
rtf.TextBoxParaFID=0;
// procid is the outer shape-group level; the wrap, z-order and alignment words are copied into it,
// and at the end its shape is replaced by bshp's when the required flags are set.
int procid=rtf.ShpGroup;
for(i=rtf.ShpGroup;i<=rtf.GroupLevel;i++)
{
// The test reads gr[bshp] on every pass, so either every level from ShpGroup to the current one
// gets these defaults or none does; 9*20 gives 180 twips of distance from text.
if((gr[bshp].gflags & 536870912)==0)
{
gr[i].shape.LineWdth=0;
gr[i].shape.LineColor=Color.Black;
gr[i].shape.BackColor=Color.White;
gr[i].shape.DistFromTextLeft=9*20;
gr[i].shape.DistFromTextRight=9*20;
gr[i].TextBoxMargin=144;
gr[i].TextBoxTopMarg=72;
gr[i].TextBoxBotMarg=72;
}
}
// Starting at -1 lets later steps tell whether a picture or object was read inside this shape,
// because CurObject is then 0 or more.
e.CurObject=-1;while(true){
if(!GetRtfWord(rtf)){return(1);}
if(rtf.GroupBegin){continue;}
if(rtf.GroupEnd){//end of group, dump out
// Group ends at or deeper than the shape's own level keep the loop going; only a drop below bshp
// runs the finishing steps.
if(rtf.GroupLevel>=bshp){continue;}
if((gr[rtf.GroupLevel].gflags & 33554432)!=0)
{
gr[rtf.GroupLevel].FrmFlags|=gr[bshp].shape.FrmFlags;
if((e.RtfParaFID>0)&&(e.ParaFrame[e.RtfParaFID].PointCount>0))
{
SetRtfPointsOrient(rtf,bFlipH,bFlipV,bshp,ix1,iy1,ix2,iy2);
}
}
// A type-202 shape that still has bit 16384 when the group closes gets a frame with picture type
// 11, imported at level bshp. GroupLevel is set to bshp for the call and put back afterwards, and
// gflags2 bit 1 stops the par restore further down.
if((shpgrp==202)&&((rtf.flags & 16384)!=0))
{
tc.StrRtfPict pict2;clvl=rtf.GroupLevel;pict2=new tc.StrRtfPict();
tc.ResetUintFlag(ref rtf.flags,32768);
tc.ResetUintFlag(ref rtf.flags2,256);gr[bshp].shape.type=1;
tc.ResetUintFlag(ref gr[bshp].FrmFlags,128);tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,128);
gr[bshp].FrmFlags|=512;gr[bshp].shape.FrmFlags|=512;
gr[bshp].FrmFlags2|=2097152;gr[bshp].shape.FrmFlags2|=2097152;
pict2.type=11;rtf.group[bshp].gflags2|=1;
rtf.InstGroup=bshp;rtf.TextBoxParentFID=gr[bshp].ParaFID;rtf.TextBoxParaFID=0;
e.RtfParaFID=rtf.TextBoxParentFID;rtf.GroupLevel=bshp;ImportRtfData(6,ref rtf.group[rtf.GroupLevel],null,pict2,pobj);
rtf.GroupLevel=clvl;tc.ResetUintFlag(ref rtf.flags,16384);
}
// An object is built only when objdata bytes were read, CurObject is above 0 and both the size and
// the type are nonzero.
if((bdata!=null)&&(e.CurObject>0)&&(objsz>0)&&(objtype!=0))
{
MakeRtfObject(rtf,bdata,objtype,objsz,linkt,linkupd);
}
if(bOrgText)
{
rtf.flags|=32768;
}
else
{
tc.ResetUintFlag(ref rtf.flags,32768);
}
if(((rtf.flags & 16384)!=0)&&((rtf.flags1 & 4)!=0))
{
gr[procid].shape=gr[bshp].shape;
}
// The transparency values are applied to whichever object was read; without pictureTransparent,
// SubPicture stays false and transparency is turned off.
if(e.CurObject>=0)
{
if(AltText.Length>0)
{
e.TerPictAltInfo(e.CurObject,false,ref AltText);
}
e.TerFont[e.CurObject].PictXparentColor=TrpColor;
e.TerFont[e.CurObject].PictXparent=SubPicture;
}
if((bColor==false)&&((rtf.flags2 & 128)==0))
{
e.RtfParaFID=par;
}
if((shpgrp==202)&&((rtf.group[bshp].gflags2 & 1)==0))
{
e.RtfParaFID=par;
}
// TextLn+1 means that exactly one line was added while this shape was read.
if((par>0)&&(shpgrp!=202)&&(rtf.TextLine==(TextLn+1)))
{
e.text[rtf.TextLine].fid=par;
}
// TextBoxParaFID is cleared so that the next shape does not inherit this one's text-box frame.
rtf.TextBoxParaFID=0;return(0);}
if(rtf.IsControlWord){
// Positions that arrive after a frame was built (bFrameSet) also move that frame at once.
if(strcmpi(rtf.CurWord,"shpleft")==0){//shape left position
gr[bshp].shape.x=rtf.IntParam;
if(bFrameSet&&(e.RtfParaFID>0)){e.ParaFrame[e.RtfParaFID].OrgX=e.ParaFrame[e.RtfParaFID].x=gr[bshp].shape.x;}}
else if(strcmpi(rtf.CurWord,"shpright")==0){//shape right position
// shpright and shpbottom give absolute edges, so the extent depends on shpleft or shptop having
// come first: shpleft 1440 and shpright 4320 give a width of 2880.
gr[bshp].shape.width=rtf.IntParam-gr[bshp].shape.x;
if(bFrameSet&&(e.RtfParaFID>0)){e.ParaFrame[e.RtfParaFID].width=gr[bshp].shape.width;}}
else if(strcmpi(rtf.CurWord,"shptop")==0){//shape top position
gr[bshp].shape.y=rtf.IntParam;
if(bFrameSet&&(e.RtfParaFID>0)){e.ParaFrame[e.RtfParaFID].OrgY=e.ParaFrame[e.RtfParaFID].ParaY=gr[bshp].shape.y;}}
else if(strcmpi(rtf.CurWord,"shpbottom")==0){//shape bottom position
gr[bshp].shape.height=rtf.IntParam-gr[bshp].shape.y;
if(bFrameSet&&(e.RtfParaFID>0)){e.ParaFrame[e.RtfParaFID].height=gr[bshp].shape.height;}}
else if(strcmpi(rtf.CurWord,"shpbxpage")==0)//HORIZONTAL POSITION RELATIVE TO PAGE
gr[bshp].shape.FrmFlags|=0x00000001;else if(strcmpi(rtf.CurWord,"shpbxcolumn")==0)//HORIZONTAL POSITION RELATIVE TO COLUMN
gr[bshp].shape.FrmFlags|=0x40000000;else if(strcmpi(rtf.CurWord,"shpbypage")==0)//VERTICAL POSITION RELATIVE TO PAGE
gr[bshp].shape.FrmFlags|=0x00000020;else if(strcmpi(rtf.CurWord,"shpbymargin")==0)//VERTICAL POSITION RELATIVE TO MARGIN
gr[bshp].shape.FrmFlags|=0x00000040;else if(strcmpi(rtf.CurWord,"shpbxignore")==0){//ignore horizontal position
// Ignoring the horizontal position clears page-relative bit 1 and sets the bits of 1074266112 in
// its place.
tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,0x00000001);gr[bshp].shape.FrmFlags|=1074266112;}
else if(strcmpi(rtf.CurWord,"shpbyignore")==0){//ignore vertical position
// Ignoring the vertical position clears the bits of 268435552 (268435456 + 64 + 32) and sets
// 1048576.
tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,268435552);gr[bshp].shape.FrmFlags|=1048576;}
else if(strcmpi(rtf.CurWord,"shpwr")==0)//wrap type
gr[bshp].shape.WrapType=gr[procid].shape.WrapType=rtf.IntParam;
else if(strcmpi(rtf.CurWord,"shpwrk")==0)//wrap side
gr[bshp].shape.WrapSide=gr[procid].shape.WrapSide=rtf.IntParam;
else if(strcmpi(rtf.CurWord,"shpz")==0)//z-order
gr[bshp].shape.ZOrder=gr[procid].shape.ZOrder=rtf.IntParam;
else if(strcmpi(rtf.CurWord,"ssshpalignleft")==0)//para aligntment left
gr[bshp].shape.align=gr[procid].shape.align=0x0400;
else if(strcmpi(rtf.CurWord,"ssshpalignright")==0)//para alignment right
gr[bshp].shape.align=gr[procid].shape.align=0x0002;
else if(strcmpi(rtf.CurWord,"shplid")==0)//shape id
gr[bshp].ShapeId=gr[bshp].shape.ShapeId=rtf.IntParam;
else if(strcmpi(rtf.CurWord,"shpfblwtxt")==0){//document text below shape
FBelowText=rtf.IntParam;
tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,134217728);if(FBelowText!=0)gr[bshp].shape.FrmFlags|=134217728;}
else if(strcmpi(rtf.CurWord,"sp")==0)//shape property
{
// sp clears the property name so that a stale name cannot pair with the next value.
sfld="";}else if(strcmpi(rtf.CurWord,"sn")==0)//shape property name
ReadRtfShapeParam(rtf,out sfld);
else if(strcmpi(rtf.CurWord,"sv")==0)//shape property value
{
// The vertex and segment data are reset for each value, so spnt holds points only when this value
// is a valid vertex list.
havs=havc=0;spnt=null;
// shapeType and pVerticies come here only when text flow is on; otherwise they go to the type
// branch lower down.
if(((strcmpi(sfld,"shapeType")!=0)&&(strcmpi(sfld,"pVerticies")!=0))||TxFlw)
{
// pSegmentInfo is used only when its first token is 2 and its count fits the tokens:
// "2;3;16384;1;32768" gives havc 3 and a 4-slot array with 3 slots filled.
if(strcmpi(sfld,"pSegmentInfo")==0)
{
erc=ReadRtfShapeParam(rtf,out lpc);
if(erc>0){return(erc);}
ispt=lpc.Split(csplitchr,StringSplitOptions.RemoveEmptyEntries);
if(ispt.Length>=2)
{
havs=ToInt(ispt[0]);
havc=ToInt(ispt[1]);
if((havs==2)&&(havc>=0)&&(havc<=ispt.Length-2))
{
Int32[] pSegment;pSegment= new Int32[havc+1];
for(i=0;i<havc;i++)
{pSegment[i]=ToInt(ispt[2+i]);}
e.ParaFrame[e.RtfParaFID].SegmentCount=havc;
e.ParaFrame[e.RtfParaFID].pSegment=pSegment;
}
}
}
else if(strcmpi(sfld,"relLeft")==0)//position within the shape group
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int rpos=ToInt(strc);
// ix1 keeps the raw offset within the group; relRight needs it to work out the relative width.
ix1=rpos;
rpos=gr[bshp].ShpGrp.left + rpos;
gr[bshp].shape.x=rpos;
}
else if(strcmpi(sfld,"relRight")==0)//position within the shape group
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
// relRight scales the group's coordinates into the shape's units. For example, with group left
// 1000, GroupLeft 0, GroupWidth 2000, width 4000, relLeft 500 and relRight 1500, ix2 is 1000, x is
// 1000+500*4000/2000=2000 and the width is 2000.
int rpos=ToInt(strc)-ix1;
ix2=rpos;
var grpWdth=gr[bshp].ShpGrp.GroupWidth;
var shpWdth=gr[bshp].ShpGrp.width;
gr[bshp].shape.x=gr[bshp].ShpGrp.left + MulDiv(ix1 - gr[bshp].ShpGrp.GroupLeft, shpWdth, grpWdth);
gr[bshp].shape.width=MulDiv(ix2,shpWdth,grpWdth);
if((rtf.flags2 & 8)!=0)
{
// For a picture frame, the width moves with the shape. The picture width is the frame width minus
// two margins, with a floor of 1, and the screen and printer sizes are then worked out again.
if(rtf.PictFID>0){var pfid=rtf.PictFID;var ptc=e.ParaFrame[pfid].pict;
e.ParaFrame[pfid].OrgX=e.ParaFrame[pfid].x=gr[bshp].shape.x;e.ParaFrame[pfid].width=gr[bshp].shape.width;
e.TerFont[ptc].PictWidth=e.ParaFrame[pfid].width-(2*e.ParaFrame[pfid].margin);if(e.TerFont[ptc].PictWidth<=0){e.TerFont[ptc].PictWidth=1;}
SetPictSize(ptc,TwipsToScrY(e.TerFont[ptc].PictHeight),TwipsToScrX(e.TerFont[ptc].PictWidth),false);//Shape to text horz.
XlateSizeForPrt(ptc);
}
}
}
else if(strcmpi(sfld,"relTop")==0)//position within the shape group
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int rpos=ToInt(strc);
iy1=rpos;
rpos=gr[bshp].ShpGrp.top + rpos;
gr[bshp].shape.y=rpos;
}
else if(strcmpi(sfld,"relBottom")==0)//position within the shape group
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
// This is the vertical match of relRight: iy2 is the relative height, and both y and the height
// are scaled by ShpGrp.height over GroupHeight.
int rpos=ToInt(strc)-iy1;iy2=rpos;
int rc=gr[bshp].ShpGrp.GroupHeight;int pt=gr[bshp].ShpGrp.height;
gr[bshp].shape.y=gr[bshp].ShpGrp.top + MulDiv(iy1 - gr[bshp].ShpGrp.GroupTop, pt, rc);
gr[bshp].shape.height=MulDiv(iy2,pt,rc);
if((rtf.flags2 & 8)!=0)
{
if(rtf.PictFID>0){var pfid=rtf.PictFID;var ptc=e.ParaFrame[pfid].pict;
e.ParaFrame[pfid].OrgY=e.ParaFrame[pfid].ParaY=e.ParaFrame[pfid].y=gr[bshp].shape.y;e.ParaFrame[pfid].height=gr[bshp].shape.height;
e.TerFont[ptc].PictHeight=e.ParaFrame[pfid].height-(2*e.ParaFrame[pfid].margin);if(e.TerFont[ptc].PictHeight<=0){e.TerFont[ptc].PictHeight=1;}
SetPictSize(ptc,TwipsToScrY(e.TerFont[ptc].PictHeight),TwipsToScrX(e.TerFont[ptc].PictWidth),false);//Shape to text vert.
XlateSizeForPrt(ptc);
}
}
}
else if(strcmpi(sfld,"geoLeft")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int rpos=ToInt(strc);
// The geo bounds are only stored on the shape; nothing in this method reads them back.
gr[bshp].shape.GeoLeft=rpos;
}
else if(strcmpi(sfld,"geoTop")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int rpos=ToInt(strc);
gr[bshp].shape.GeoTop=rpos;
}
else if(strcmpi(sfld,"geoRight")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int rpos=ToInt(strc);
gr[bshp].shape.GeoRight=rpos;
}
else if(strcmpi(sfld,"geoBottom")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int rpos=ToInt(strc);
gr[bshp].shape.GeoBot=rpos;
}
else if(strcmpi(sfld,"posv")==0)//vertical alignment
{
// Like the other property branches, this one targets the picture frame when flags2 bit 8 is set
// and PictFID is positive, and the current frame otherwise.
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int pos=ToInt(strc);
if(ind>0)
{
tc.ResetUintFlag(ref e.ParaFrame[ind].flags,33554432);
// 8388624 is 8388608 + 16, so both bits that posv can set are cleared first; a value outside 1 to
// 3 leaves all of them clear.
tc.ResetUintFlag(ref e.ParaFrame[ind].flags2,8388624);
switch(pos)
{
case 1:
e.ParaFrame[ind].flags|=33554432;
break;
case 2:
e.ParaFrame[ind].flags2|=8388608;
break;
case 3:
e.ParaFrame[ind].flags2|=16;
break;
default:
break;
}
}
tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,33554432);
tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags2,8388624);
if(pos==1)
{
gr[bshp].shape.FrmFlags|=33554432;
}
else if(pos==2)
{
gr[bshp].shape.FrmFlags2|=8388608;
}
else if(pos==3)
{
gr[bshp].FrmFlags2|=16;
}
// Value 2 is also passed to the parent group level, as long as one exists.
if(pos==2)
{
if(bshp>0)
{
gr[bshp-1].FrmFlags2|=8388608;
}
}
}
else if(strcmpi(sfld,"posh")==0)//horizontal alignment
{
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int pos=ToInt(strc);
// Unlike posv, nothing is cleared first, so bits 8 and 4 set by an earlier posh stay set.
if(ind>0)
{
if(pos==1)
{
e.ParaFrame[ind].OrgX=e.ParaFrame[ind].x=0;
}
else if(pos==2)
{
e.ParaFrame[ind].flags|=8;
}
else if(pos==3)
{
e.ParaFrame[ind].flags|=4;
}
}
if(pos==1)
{
gr[bshp].shape.x=0;
}
else if(pos==2)
{
gr[bshp].shape.FrmFlags|=8;
}
else if(pos==3)
{
gr[bshp].shape.FrmFlags|=4;
}
}
else if((strcmpi(sfld,"posrelv")==0)&&((gr[bshp].gflags & 536870912)==0))//vertical position reference
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int pos=ToInt(strc);
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
if(ind>0)
{
tc.ResetUintFlag(ref e.ParaFrame[ind].flags,268435552);
switch(pos)
{
case 0:
e.ParaFrame[ind].flags|=64;
break;
case 1:
e.ParaFrame[ind].flags|=32;
break;
case 3:
e.ParaFrame[ind].flags|=268435456;
break;
default:
break;
}
}
tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,268435552);
switch(pos)
{
case 0:
gr[bshp].shape.FrmFlags|=64;
break;
case 1:
gr[bshp].shape.FrmFlags|=32;
break;
case 3:
gr[bshp].shape.FrmFlags|=268435456;
break;
default:
break;
}
}
else if((strcmpi(sfld,"posrelh")==0)&&((gr[bshp].gflags & 536870912)==0))//horizontal position reference
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int pos=ToInt(strc);
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
if(ind>0)
{
// The mask 1610612737 is 1073741824 + 536870912 + 1, the three bits that values 2, 3 and 1 set.
tc.ResetUintFlag(ref e.ParaFrame[ind].flags,1610612737);
switch(pos)
{
case 1:
// For value 1 the frame x becomes OrgX less the section's left margin in twips: OrgX 2000 with a
// one-inch margin gives 2000-1440=560.
e.ParaFrame[ind].x=e.ParaFrame[ind].OrgX-(int)InchesToTwips(rtf.sect.LeftMargin);
e.ParaFrame[ind].flags|=1;
break;
case 2:
e.ParaFrame[ind].flags|=1073741824;
break;
case 3:
e.ParaFrame[ind].flags|=536870912;
break;
default:
break;
}
}
tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,1610612737);
if(pos==1)
{
gr[bshp].shape.FrmFlags|=1;
}
else if(pos==2)
{
gr[bshp].shape.FrmFlags|=1073741824;
}
else if(pos==3)
{
gr[bshp].shape.FrmFlags|=536870912;
}
}
else if(strcmpi(sfld,"hspNext")==0)//shape's next shapeID value in chain
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int nextid=ToInt(strc);
// Unlike the other properties, this falls back to the shape group's own ParaFID rather than
// e.RtfParaFID.
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:gr[bshp].ParaFID);
if(ind>0){e.ParaFrame[ind].NextShapeId=nextid;}
gr[bshp].shape.NextShapeId=nextid;
}
else if(strcmpi(sfld,"fHidden")==0)//shape visibility
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int d=ToInt(strc);
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
// Only 1 hides the shape; 0 does not clear a hidden bit that is already set.
if(d==1)
{
if(ind>0){e.ParaFrame[ind].flags2|=2048;}
gr[bshp].shape.FrmFlags2|=2048;
}
}
else if(strcmpi(sfld,"fFitShapeToText")==0)//Fit Shape To Text
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int fitshp=ToInt(strc);
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
if(fitshp==1)
{
if(ind>0){
e.ParaFrame[ind].flags2|=0x00100000;
}
gr[bshp].shape.FrmFlags2|=0x00100000;
}
}
else if((strcmpi(sfld,"fPseudoInline")==0)&&((gr[bshp].gflags & 536870912)==0))//fPseudoInline shape
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
if(ToInt(strc)!=1) continue;
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
if(ind>0){
e.ParaFrame[ind].flags2|=0x0080;
}
gr[bshp].shape.FrmFlags2|=0x0080;
// For a pseudo-inline picture, the picture is resized to the frame's size minus two margins on
// each axis, with a floor of 1 per axis.
if((rtf.flags2 & 8)!=0)
{
if(rtf.PictFID>0)
{
var p=e.ParaFrame[ind].pict;
e.TerFont[p].PictWidth=e.ParaFrame[ind].width -(2 * e.ParaFrame[ind].margin);
e.TerFont[p].PictHeight=e.ParaFrame[ind].height -(2 * e.ParaFrame[ind].margin);
if(e.TerFont[p].PictWidth<=0)
{
e.TerFont[p].PictWidth=1;
}
if(e.TerFont[p].PictHeight<=0)
{
e.TerFont[p].PictHeight=1;
}
SetPictSize(p,TwipsToScrY(e.TerFont[p].PictHeight),TwipsToScrX(e.TerFont[p].PictWidth),false);//shape inline.
XlateSizeForPrt(p);
}
}
}
else if(strcmpi(sfld,"fLayoutInCell")==0)//Allow shape to lay out in the cell
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int d=ToInt(strc);
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
if(ind>0)
{
tc.ResetUintFlag(ref e.ParaFrame[ind].flags,0x01000000);
if(d==1){e.ParaFrame[ind].flags|=0x01000000;}
}
tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,0x01000000);
if(d==1)
{
gr[bshp].shape.FrmFlags|=0x01000000;
}
}
else if(strcmpi(sfld,"lineWidth")==0)//Line width
{
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
// A value of 0 from an earlier fLine turns off width handling; bLine is reset to true after every
// shapeType value.
if(bLine==false) continue;
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
lnwdth=ToInt(strc);lnwdth=EmuToTwips(lnwdth);
// The frame gets the width for types 20 and 1, and the shape record for types 202 and 1.
if(((shpgrp==20)||(shpgrp==1))&&(ind>0))
{
e.ParaFrame[ind].LineWdth=lnwdth;
e.ParaFrame[ind].flags|=1024;
}
if((shpgrp!=202)&&(shpgrp!=1)) continue;
gr[bshp].shape.LineWdth=lnwdth;gr[bshp].shape.FrmFlags|=1024;
}
else if(strcmpi(sfld,"fLine")==0)//line visible
{
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
bLine=ToInt(strc)!=0;
if((shpgrp==202)||(shpgrp==1)||(shpgrp==75))
{
if(bLine)
{
// Turning the line on gives a default width of 20 when none is set yet; turning it off clears bit
// 1024. Type-20 frames instead use bit 262144 to mean that the line is hidden.
if(gr[bshp].shape.LineWdth==0){gr[bshp].shape.LineWdth=20;}gr[bshp].shape.FrmFlags|=1024;
if(ind>0){e.ParaFrame[ind].flags|=1024;
if(e.ParaFrame[ind].LineWdth==0){e.ParaFrame[ind].LineWdth=20;}}
}
else{tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,1024);
if(ind>0){tc.ResetUintFlag(ref e.ParaFrame[ind].flags,1024);}}
}
else if(shpgrp==20)
{
if(ind>0){if(!bLine){e.ParaFrame[ind].flags|=262144;}else{tc.ResetUintFlag(ref e.ParaFrame[ind].flags,262144);}}
}
}
else if(strcmpi(sfld,"lineDashing")==0)//Line dash
{
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
// Only dash style 6 has an effect; every other style is ignored.
if(ToInt(strc)!=6) continue;//6: dotted
if((shpgrp==20)||(shpgrp==1))
{
if(ind>0){e.ParaFrame[ind].flags|=3072;}
}
if((shpgrp!=202)&&(shpgrp!=1)) continue;
gr[bshp].shape.FrmFlags|=3072;
}
else if(strcmpi(sfld,"pictureTransparent")==0)//trasparency color
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
TrpColor=ToColor(ToInt(strc));SubPicture=true;
}
else if(strcmpi(sfld,"fillBlip")==0)//picture fill
{
// The fill bit is set on every level from the shape down to the current one. Without text flow,
// bit 16384 is raised so that the next pict is read, and bfill makes it be taken as a fill.
for(i=bshp;i<=rtf.GroupLevel;i++)
{
gr[i].shape.FrmFlags|=8388608;
}
if(!TxFlw)
{
rtf.flags|=16384;
}
bColor=false;bfill=true;
}
else if(strcmpi(sfld,"fillType")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
// Only fill type 3 is used. It acts like fillBlip but sets bColor, which stops e.RtfParaFID from
// being put back to par at the group's end.
if(ToInt(strc)!=3) continue;
for(i=bshp;i<=rtf.GroupLevel;i++)
{
gr[i].shape.FrmFlags|=8388608;
}
if(!TxFlw)
{
rtf.flags|=16384;
}
bColor=true;
}
else if(strcmpi(sfld,"pibName")==0)//linked picture name
{
// Bit 8192 is set only while the name is read, then cleared. A shape with no object yet loads the
// linked picture at the shape's size; otherwise the existing object's link name is replaced.
rtf.flags|=8192;
erc=ReadRtfShapeParam(rtf,out strc);if(erc>0){return(erc);}
tc.ResetUintFlag(ref rtf.flags,8192);
StripSlashes(strc,out lpc);XlateRtfHex(lpc);
if(e.CurObject<0)
{
gr[rtf.GroupLevel].LinkPictWidth=gr[bshp].shape.width;
gr[rtf.GroupLevel].LinkPictHeight=gr[bshp].shape.height;
e.CurObject=ReadRtfLinkedPicture(rtf,lpc);
}
else
{
e.TerPictLinkName(e.CurObject,false,ref lpc);
}
// Once an object exists, clearing 16384 makes any embedded pict group be skipped.
if(e.CurObject>=0)
{
tc.ResetUintFlag(ref rtf.flags,16384);
}
}
else if(strcmpi(sfld,"pibFlags")==0)//picture flags
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
if(e.CurObject<0) continue;
// The flags are compared as exact strings; any value except "10" and "14" clears the link name to
// an empty string.
if(strc=="10") continue;//Keep linked if 10,14
if(strc=="14") continue;
lpc="";
e.TerPictLinkName(e.CurObject,false,ref lpc);
}
else if(strcmpi(sfld,"fillOpacity")==0)//fill opacity
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
// Any positive opacity turns the fill on; 0 or a negative value gives pattern 0.
var ix=ToInt(strc);gr[bshp].shape.FillPattern=(ix>0?1:0);
}
else if(strcmpi(sfld,"fillColor")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
Color sclr=ToColor(ToInt(strc));
// With text flow, a first-level input and TerFlags3 bit 131072 clear, the fill color also becomes
// the text or page background, chosen by TerFlags6 bit 16384.
if(TxFlw&&(e.RtfInput<2)&&((e.TerFlags3 & 131072)==0))
{
if((e.TerFlags6 & 16384)!=0)
{
e.TextDefBkColor=sclr;
}else{
e.PageBkColor=sclr;
}
}
// Frames receive the color for the types listed here, and the shape record for the list below.
// FillPat is 0 here if fFilled 0 came first.
if(shpgrp==20 || shpgrp==1 || shpgrp==2 || shpgrp==85 || shpgrp==86 || shpgrp==3 || shpgrp==13)
{
if(e.RtfParaFID>0){e.ParaFrame[e.RtfParaFID].BackColor=sclr;e.ParaFrame[e.RtfParaFID].FillPattern=FillPat;}
}
if((shpgrp==202)&&(rtf.TextBoxParaFID>0))
{
e.ParaFrame[e.RtfParaFID].BackColor=sclr;e.ParaFrame[e.RtfParaFID].FillPattern=FillPat;
}
if(shpgrp==202 || shpgrp==1 || shpgrp==2 || shpgrp==85 || shpgrp==86 || shpgrp==3 || shpgrp==13 || shpgrp==75)
{
gr[bshp].shape.BackColor=sclr;gr[bshp].shape.FillPattern=FillPat;
}
bFillColor=true;
}
else if(strcmpi(sfld,"fFilled")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
// fFilled 0 forces white with no pattern and lowers FillPat for later fills. bFillWhite is set for
// any value, and shptxt reads it to keep a color that was read.
if(ToInt(strc)==0)
{
gr[bshp].shape.BackColor=tc.CLR_WHITE;
gr[bshp].shape.FillPattern=FillPat=0;
if(shpgrp==20 || shpgrp==1 || shpgrp==2 || shpgrp==85 || shpgrp==86 || shpgrp==3 || shpgrp==13)
{
if(e.RtfParaFID>0){e.ParaFrame[e.RtfParaFID].BackColor=tc.CLR_WHITE;e.ParaFrame[e.RtfParaFID].FillPattern=0;}
}
if((shpgrp==202)&&(rtf.TextBoxParaFID>0))
{
e.ParaFrame[e.RtfParaFID].BackColor=tc.CLR_WHITE;e.ParaFrame[e.RtfParaFID].FillPattern=0;
}
}
bFillWhite=true;
}
else if(strcmpi(sfld,"lineColor")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
Color sclr=ToColor(ToInt(strc));
if(shpgrp==20 || shpgrp==1 || shpgrp==2 || shpgrp==85 || shpgrp==86 || shpgrp==3 || shpgrp==13)
{
if(e.RtfParaFID>0){e.ParaFrame[e.RtfParaFID].LineColor=sclr;}
}
if((shpgrp!=202)&&(shpgrp!=1)) continue;
gr[bshp].shape.LineColor=sclr;
}
else if(strcmpi(sfld,"adjustValue")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int pval=ToInt(strc);
// The adjustment values and rotation are stored raw on the current frame, and only when a frame
// exists.
if(e.RtfParaFID<=0) continue;
e.ParaFrame[e.RtfParaFID].AdjVal1=pval;
}
else if(strcmpi(sfld,"adjust2Value")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int pval=ToInt(strc);
if(e.RtfParaFID<=0) continue;
e.ParaFrame[e.RtfParaFID].AdjVal2=pval;
}
else if(strcmpi(sfld,"rotation")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int pval=ToInt(strc);
if(e.RtfParaFID<=0) continue;
e.ParaFrame[e.RtfParaFID].rotation=pval;
}
else if(strcmpi(sfld,"lineEndArrowhead")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
if(ToInt(strc)==0) continue;
// Arrowheads apply only to type-20 frames that exist: bit 1 marks the end arrowhead and bit 2 the
// start arrowhead.
if(shpgrp!=20) continue;
if(e.RtfParaFID<=0) continue;
e.ParaFrame[e.RtfParaFID].flags2|=1;
}
else if(strcmpi(sfld,"lineStartArrowhead")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
if(ToInt(strc)==0) continue;
if(shpgrp!=20) continue;
if(e.RtfParaFID<=0) continue;
e.ParaFrame[e.RtfParaFID].flags2|=2;
}
else if(strcmpi(sfld,"txflTextFlow")==0)
{
var FlwTxt=0;
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
// Values 1 and 3 give 270 degrees and 2 gives 90; any other value sets the angle to 0 on every
// level from ShpGroup down.
switch(ToInt(strc))
{
case 1:
case 3:
FlwTxt=270;
break;
case 2:
FlwTxt=90;
break;
default:
break;
}
for(i=rtf.ShpGroup;i<=rtf.GroupLevel;i++)
{
gr[i].TextAngle=FlwTxt;
}
}
else if(strcmpi(sfld,"fBehindDocument")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
var fBehind=ToInt(strc);
// fBehindDocument uses the same bit as shpfblwtxt, so whichever of the two is read last decides
// it.
tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,134217728);
if(fBehind!=0){gr[bshp].shape.FrmFlags|=134217728;}
ind=(((rtf.flags2 & 8)!=0)&&(rtf.PictFID>0)?rtf.PictFID:e.RtfParaFID);
if(ind>0)
{
tc.ResetUintFlag(ref e.ParaFrame[ind].flags,134217728);
if(fBehind!=0){e.ParaFrame[ind].flags|=134217728;}
}
}
else if(strcmpi(sfld,"dxTextLeft")==0)//Text box left margin
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int tbmr=ToInt(strc);
gr[bshp].TextBoxMargin=EmuToTwips(tbmr);
// Once dxTextLeft has been read, shptxt keeps this margin instead of resetting it to 144.
bLayoutInCell=true;
}
else if(strcmpi(sfld,"dyTextTop")==0)//Text box top margin
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int tbmr=ToInt(strc);
gr[bshp].TextBoxTopMarg=EmuToTwips(tbmr);
}
else if(strcmpi(sfld,"dyTextBottom")==0)//Text box bottom margin
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int tbmr=ToInt(strc);
gr[bshp].TextBoxBotMarg=EmuToTwips(tbmr);
}
else if(strcmpi(sfld,"dxWrapDistLeft")==0)//shape wrapping distance left
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int tbmr=ToInt(strc);
gr[bshp].shape.DistFromTextLeft=EmuToTwips(tbmr);
}
else if(strcmpi(sfld,"dxWrapDistRight")==0)//shape wrapping distance right
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int tbmr=ToInt(strc);
gr[bshp].shape.DistFromTextRight=EmuToTwips(tbmr);
}
else if(strcmpi(sfld,"fFlipH")==0 || strcmpi(sfld,"fRelFlipH")==0)//flip horizontally
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
// The flip is applied at once only after a type-20 frame exists and the flip is on; flips read
// earlier are used when that frame is created.
bFlipH=ToInt(strc)!=0;if(bSetPointerPara==false) continue;
if(bFlipH==false) continue;
SetRtfLineOrient(rtf,bFlipH,bFlipV);
}
else if(strcmpi(sfld,"fFlipV")==0 || strcmpi(sfld,"fRelFlipV")==0)//flip vertically
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
bFlipV=ToInt(strc)!=0;if(bSetPointerPara==false) continue;
if(bFlipV==false) continue;
SetRtfLineOrient(rtf,bFlipH,bFlipV);
}
else if(strcmpi(sfld,"wzName")==0)//shape's name
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
// Only these two names are handled, and only for a picture frame. pictureBrightness and
// pictureContrast count only if they came before this property.
if((strcmpi(strc,"WordPictureWatermark3")!=0)&&(strcmpi(strc,"TerPictureWatermark")!=0)) continue;
if((rtf.flags2 & 8)==0) continue;
if(rtf.PictFID<=0) continue;
bool bTPW=(strcmpi(strc,"TerPictureWatermark")==0);
if(e.RtfInput<2)
{
if(bTPW){e.WmParaFID=rtf.PictFID;}
e.ParaFrame[rtf.PictFID].flags|=4194304;
var ptc=e.ParaFrame[rtf.PictFID].pict;
if((PictBrightness!=0)||(PictContrast!=65536))
{
ApplyPictureBrightnessContrast(ptc,PictBrightness,PictContrast);
e.WmWashed=true;
}
else
{
// With no brightness or contrast change, any earlier watermark image attributes are disposed of
// and dropped.
if(e.WmImageAttr!=null)
{e.WmImageAttr.Dispose();}
e.WmImageAttr=null;
}
SetPictSize(ptc,TwipsToScrY(e.TerFont[ptc].PictHeight),TwipsToScrX(e.TerFont[ptc].PictWidth),true);
XlateSizeForPrt(ptc);
}
if(!bTPW){continue;}
// For TerPictureWatermark, one character is removed at the picture frame's line and column.
MoveLineData(rtf.PictFrameLine,rtf.PictFrameCol,1,'D');
}
else if(strcmpi(sfld,"cropFromLeft")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int ia=ToInt(strc);cropL=ia;
}
else if(strcmpi(sfld,"cropFromRight")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int ia=ToInt(strc);cropR=ia;
}
else if(strcmpi(sfld,"cropFromTop")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int ia=ToInt(strc);cropT=ia;
}
else if(strcmpi(sfld,"cropFromBottom")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int ia=ToInt(strc);cropB=ia;
}
else if(strcmpi(sfld,"pictureBrightness")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int ix=ToInt(strc);
PictBrightness=ix;
}
else if(strcmpi(sfld,"pictureContrast")==0)
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
int ix=ToInt(strc);
PictContrast=ix;
}
else if(strcmpi(sfld,"wzDescription")==0)//shape's alt text
{
// The alt text is read directly into AltText and applied to the object at the group's end, but
// only if it is not empty.
if((erc=ReadRtfShapeParam(rtf,out AltText))>0){return(erc);}
}
}
else//shape type or vertices
{
if((erc=ReadRtfShapeParam(rtf,out strc))>0){return(erc);}
shpgrp=0;
// havc above 1 makes this a type-1 polyline. The points are kept only when the first token is 8
// and there are enough tokens: "8;3;(0,0);(100,0);(100,50)" gives 8 tokens and a 4-slot point
// array.
if(strcmpi(sfld,"pVerticies")==0)
{
ispt=strc.Split(csplitchr,StringSplitOptions.RemoveEmptyEntries);
if(ispt.Length>=2)
{
havs=ToInt(ispt[0]);havc=ToInt(ispt[1]);
if(havc>1)shpgrp=1;
if((shpgrp==1)&&(havs==8)&&(ispt.Length>=2+(havc*2)))
{
spnt=new Point[havc+1];
for(i=0;i<havc;i++)
{
spnt[i].X=ToInt(ispt[2+(i*2)]);spnt[i].Y=ToInt(ispt[2+(i*2)+1]);
}
}
}
}
else
{
shpgrp=ToInt(strc);
// Type numbers are mapped to the shape groups that the code handles: 32 to 20, 132 to 1, 120 to 3
// and 109 to 202. Other numbers pass through unchanged.
if(shpgrp==32){shpgrp=20;}else if(shpgrp==132){shpgrp=1;}else if(shpgrp==120){shpgrp=3;}
else if(shpgrp==109){shpgrp=202;}
}
gr[bshp].shape.type=shpgrp;
if(InTab==true)
{
gr[bshp].FrmFlags2|=512;
gr[bshp].shape.FrmFlags2|=512;
}
if((shpgrp==75)||(shpgrp==201))
{
tc.ResetUintFlag(ref rtf.flags,32768);
}
// Drawing types get a frame imported at level bshp, with the line color, fill, width and vertex
// points copied from what has been read so far. The call then clears 49152, which is 16384 +
// 32768.
if((shpgrp==20)||(shpgrp==1)||(shpgrp==2)||(shpgrp==85)||(shpgrp==86)||(shpgrp==3)||(shpgrp==13))
{
clvl=rtf.GroupLevel;
bSetPointerPara=(shpgrp==20);
if(bSetPointerPara){gr[bshp].shape.FrmFlags|=256;}else{gr[bshp].shape.FrmFlags|=512;}
gr[bshp].FrmFlags|=gr[bshp].shape.FrmFlags;
gr[bshp].gflags|=8388608;gr[bshp].HPageGroup=bshp;gr[bshp].shape.LineWdth=15;
gr[bshp].shape.FrmFlags|=0x00000400;//Default line width
tc.StrRtfPict pict2=new tc.StrRtfPict();pict2.PictType=pict2.type=11;bShapeImported=true;
gr[bshp].gflags2|=0x01;e.RtfParaFID=gr[bshp].ParaFID;rtf.GroupLevel=bshp;
ImportRtfData(6,ref rtf.group[rtf.GroupLevel],null,pict2,pobj);
rtf.GroupLevel=clvl;bFrameSet=true;
e.ParaFrame[e.RtfParaFID].LineColor=gr[bshp].shape.LineColor;
e.ParaFrame[e.RtfParaFID].BackColor=gr[bshp].shape.BackColor;e.ParaFrame[e.RtfParaFID].LineWdth=lnwdth;
e.ParaFrame[e.RtfParaFID].flags|=1024;
e.ParaFrame[e.RtfParaFID].PointCount=havc;e.ParaFrame[e.RtfParaFID].pPoint=spnt;
if(bSetPointerPara==true){SetRtfLineOrient(rtf,bFlipH,bFlipV);}tc.ResetUintFlag(ref rtf.flags,49152);
}
else if((shpgrp!=202)||((gr[bshp].gflags & 128)!=0))
{
if((shpgrp!=75)&&(shpgrp!=201)){shpgrp=0;}
}
else
{
bool bAddBox=true;
if(InTab)
{
int ln;
// Inside a table, the scan goes back to the nearest earlier line with flag bit 1 or 2; if that
// line carries a frame id, no text box is added.
for(ln=e.CurLine;ln>0;ln--)
{
if((e.text[ln-1].flags & 3)!=0){break;}
}
if((ln>0)&&(e.text[ln-1].fid!=0)){bAddBox=false;}
}
if(bAddBox)
{
gr[bshp].FrmFlags|=130;
gr[bshp].FrmFlags|=gr[bshp].shape.FrmFlags;
gr[bshp].gflags|=8388608;gr[bshp].HPageGroup=bshp;
gr[bshp].shape.FrmFlags|=0x00000400;gr[bshp].shape.LineWdth=15;
gr[bshp].TextBoxMargin=144;gr[bshp].TextBoxTopMarg=72;gr[bshp].TextBoxBotMarg=72;
gr[bshp].shape.BackColor=tc.CLR_WHITE;gr[bshp].shape.FillPattern=1;
rtf.flags|=32768;rtf.flags|=64;
}
else
{
shpgrp=0;
}
}
// The line is visible again after each type value, so an fLine 0 seen before a new shapeType no
// longer blocks lineWidth.
bLine=true;
}
}
else if(strcmpi(rtf.CurWord,"pict")==0)//picture of the shape
{
// For a fill, CurObject is set to -1 for the read and then put back from okpict. Otherwise the
// picture is skipped when an object already exists or bit 16384 is clear, and a fill on a type-20
// shape is also skipped.
int okpict=e.CurObject;if(bfill)e.CurObject=-1;if((e.CurObject>=0)||((rtf.flags & 16384)==0)){SkipRtfGroup(rtf);}
else if((bfill==true)&&(shpgrp==20)){SkipRtfGroup(rtf);}
else
{
if(gr[bshp].shape.width>0)
{
// Crop widens the shape so that the visible part keeps its size. Width 1000 with cropL and cropR
// at 16384 gives 1000*65536/32768=2000, and each crop becomes 16384*2000/65536=500.
gr[bshp].shape.width=MulDiv(gr[bshp].shape.width,65536,65536-cropL-cropR);
cropL=MulDiv(cropL,gr[bshp].shape.width,65536);cropR=MulDiv(cropR,gr[bshp].shape.width,65536);
}else{cropL=cropR=0;}
if(gr[bshp].shape.height>0)
{
gr[bshp].shape.height=MulDiv(gr[bshp].shape.height,65536,65536-cropT-cropB);
cropT=MulDiv(cropT,gr[bshp].shape.height,65536);cropB=MulDiv(cropB,gr[bshp].shape.height,65536);
}
else{cropT=cropB=0;}
erc=ReadRtfPicture2(rtf,gr[bshp].shape.width,gr[bshp].shape.height,cropL,cropR,cropT,cropB);if(erc!=0){return(erc);}
// A fill picture found at the current level is copied to the enclosing levels, and for types 20
// and 1 to the frame as well.
if(((gr[rtf.GroupLevel].shape.FrmFlags & 0x00800000)!=0)&&(gr[rtf.GroupLevel].shape.FillPict>0))
{
for(i=bshp;i<rtf.GroupLevel;i++)
{
gr[i].shape.FillPict=gr[rtf.GroupLevel].shape.FillPict;
}
if(((shpgrp==20)||(shpgrp==1))&&(e.RtfParaFID>0))
{
e.ParaFrame[e.RtfParaFID].flags|=0x00800000;
e.ParaFrame[e.RtfParaFID].FillPict=gr[bshp].shape.FillPict;
}
}
else if(((rtf.flags & 16384)==0)&&((rtf.flags & 32768)!=0)&&(!TxFlw)){rtf.OutBuf=rtf.OutBuf + new string(e.ParaChar,1);rtf.OutBufLen++;SendRtfText(rtf);}
if(bfill==true){e.CurObject=okpict;}bfill=false;}}
else if(strcmpi(rtf.CurWord,"objemb")==0)//embedded object
{objtype=1;}else if(strcmpi(rtf.CurWord,"objocx")==0)//control object
{objtype=5;}
else if(strcmpi(rtf.CurWord,"objautlink")==0)//automatic linked object
{objtype=2;}
else if(strcmpi(rtf.CurWord,"objupdate")==0)//autoupdate on open
linkupd=true;
else if(strcmpi(rtf.CurWord,"sscontent")==0)
linkt=1;
else if(strcmpi(rtf.CurWord,"ssicon")==0)
linkt=2;
else if(strcmpi(rtf.CurWord,"objdata")==0)//object data
{bdata=ReadRtfObjBytes(rtf,out objsz);}
else if(strcmpi(rtf.CurWord,"shp")==0){SkipRtfGroup(rtf);}
else if(strcmpi(rtf.CurWord,"shpgrp")==0){SkipRtfGroup(rtf);}
else if(strcmpi(rtf.CurWord,"shptxt")==0){//Get the shape's text
// A type-20 frame only raises bit 16384 here. Types 1, 2 and 3 are turned into text boxes: their
// drawing frame is removed and the type becomes 202.
if((e.RtfParaFID>0)&&(shpgrp==20))
{
rtf.flags|=16384;
}
else
{
if((shpgrp==1)||(shpgrp==2)||(shpgrp==3))
{
if(shpgrp==2)
{
// Type 2 is shrunk by 5% on each axis, so a width of 2000 becomes 1900.
gr[bshp].shape.width-=MulDiv(gr[bshp].shape.width,5,100);
gr[bshp].shape.height-=MulDiv(gr[bshp].shape.height,5,100);
}
if(e.CurLine>0)
{
int jj;int lof;
// An imported frame is removed by finding its one-character line, whose font has style bit 128 and
// the current frame id, then deleting that character and object and freeing the frame.
if(bShapeImported){for(jj=e.CurLine-1;jj>=0;jj--){if(e.text[jj].len==1){lof=OpenCfmt(jj)[0];CloseCfmt(jj);if(((e.TerFont[lof].style & 128)!=0)&&(e.TerFont[lof].ParaFID==e.RtfParaFID)){MoveLineData(jj,0,1,'D');DeleteTerObject(lof);e.ParaFrame[e.RtfParaFID].InUse=false;e.RtfParaFID=0;break;}}}}
else
{
// Without an imported frame, the nearest earlier line tagged with the current frame loses one
// character and its frame id.
for(jj=e.CurLine-1;jj>=0;jj--){if(e.text[jj].fid==e.RtfParaFID){break;}}if((jj>=0)&&(e.text[jj].fid>0)){MoveLineData(jj,0,1,'D');
e.ParaFrame[e.RtfParaFID].InUse=false;e.RtfParaFID=e.text[jj].fid=0;}
}
gr[bshp].shape.type=shpgrp=202;
// The 0x200 bit set for non-line frames is cleared, and the text-box bits are set and merged into
// the group flags.
tc.ResetUintFlag(ref gr[bshp].FrmFlags,0x00000200);tc.ResetUintFlag(ref gr[bshp].shape.FrmFlags,0x00000200);
tc.ResetUintFlag(ref gr[bshp].gflags2,1);gr[bshp].FrmFlags|=0x00000082;gr[bshp].shape.FrmFlags|=0x00000080;
gr[bshp].FrmFlags|=gr[bshp].shape.FrmFlags;gr[bshp].gflags|=0x00800000;
gr[bshp].HPageGroup=bshp;
if(!bLayoutInCell){gr[bshp].TextBoxMargin=144;}
if(!bFillColor){bFillWhite=false;}
// The fill that was read survives only when both fillColor and fFilled were seen; otherwise the
// box is filled white with pattern 1.
if(!bFillWhite)
{
gr[bshp].shape.BackColor=tc.CLR_WHITE;
gr[bshp].shape.FillPattern=1;
}
// Deeper levels already open take the text-box state, so their closing does not lose it.
for(i=bshp+1;i<=rtf.GroupLevel;i++)
{
gr[i].shape=gr[bshp].shape;
gr[i].FrmFlags=gr[bshp].FrmFlags;
gr[i].gflags=gr[bshp].gflags;
gr[i].gflags2=gr[bshp].gflags2;
gr[i].HPageGroup=gr[bshp].HPageGroup;
gr[i].TextBoxMargin=gr[bshp].TextBoxMargin;
gr[i].TextBoxTopMarg=gr[bshp].TextBoxTopMarg;
gr[i].TextBoxBotMarg=gr[bshp].TextBoxBotMarg;
gr[i].shape.BackColor=gr[bshp].shape.BackColor;
gr[i].shape.FillPattern=gr[bshp].shape.FillPattern;
}
rtf.flags|=32768;rtf.flags|=64;rtf.flags|=16384;
}
}
if(shpgrp==202)
{
// Boxes under 40 on both axes have their text skipped rather than read.
if(gr[bshp].shape.width<40&&gr[bshp].shape.height<40)
{
SkipRtfGroup(rtf);
}else{
// The table state of the enclosing text is saved before the box's text is read, so that a table
// inside the box starts from level 0 with new cell and row ids; it is restored after
// ReadRtfShapeText.
int xcell=e.RtfCurCellId;int xrow=e.RtfCurRowId;int xend=e.RtfLastCellX;
int rwid=rtf.OpenRowId;int cwid=rtf.OpenCellId;int xblc=rtf.OpenLastCellX;
int tlvl=rtf.CurTblLevel;
bool ixbx=rtf.InTextBox;
bool fltx=rtf.FirstTbLine;
tc.StrRtfTableLevel[] wdrw=rtf.TblLevel;
rtf.TextBoxParentInTable=gr[bshp].InTable;
rtf.TextBoxParentCellId=e.RtfCurCellId;
rtf.TextBoxParentRowId=e.RtfCurRowId;
if(e.RtfCurCellId>0)
{
if(gr[bshp].InTable)
{
rtf.flags2|=256;//Needed for an embedded table insertion in a Shape Textbox.
}
e.RtfCurCellId=e.RtfCurRowId=e.RtfLastCellX=0;
}
rtf.CurTblLevel=0;
rtf.OpenRowId=rtf.OpenCellId=rtf.OpenLastCellX=0;
for(i=bshp;i<=rtf.GroupLevel;i++)
{
gr[i].InTable=false;
}
// A new 30-entry level array is used for the box, and the saved array is put back by reference
// afterwards.
rtf.TblLevel=new tc.StrRtfTableLevel[30];
rtf.InstGroup=bshp;
rtf.TextBoxParentFID=gr[bshp].ParaFID;
rtf.InTextBox=true;rtf.FirstTbLine=true;
erc=ReadRtfShapeText(rtf);
if(erc!=0){return(erc);}
tc.ResetUintFlag(ref rtf.flags2,256);
rtf.InTextBox=ixbx;rtf.FirstTbLine=fltx;
e.RtfCurCellId=xcell;e.RtfCurRowId=xrow;e.RtfLastCellX=xend;
rtf.OpenRowId=rwid;rtf.OpenCellId=cwid;rtf.OpenLastCellX=xblc;
rtf.CurTblLevel=tlvl;rtf.TblLevel=wdrw;
rtf.TextBoxParentInTable=false;rtf.TextBoxParentCellId=rtf.TextBoxParentRowId=0;
}
// Bit 16384 is cleared after the text box, so that a later pict in the same group is skipped.
tc.ResetUintFlag(ref rtf.flags,16384);
}
}
}
}
}
}}}
