/*
 * Parses an RTF reviewer group, taking the text of each subgroup as a reviewer name, matching it
 * to an existing reviewer or adding one, and storing the subgroup's position as that reviewer's
 * RtfId.
 */
namespace SELVELOR
{

internal partial class CRtfr : COp {
// ************************************************************************
//	ReadRtfReviewers: reviewer names for change marks
// ************************************************************************
// group containing name of each reviewer
// eg.   \*\atnid WordReader;
internal bool ReadRtfReviewers(tc.ClsRtf rtf) 
{
	int	i, j; int k=0;
	string temps = "";
	k = j = rtf.GroupLevel;
	for (i=0; i< docGlobal.TotalReviewers; i++) {
		// With these settings, existing reviewers start with RtfId -1 until matched below;
		// otherwise each keeps its own index.
		if (docGlobal.RtfInput >= 2 && 
				True(docGlobal.TerFlags8 & 67108864)) {
					docGlobal.reviewer[i].RtfId = -1;
				}
				else {
					docGlobal.reviewer[i].RtfId = i;
		}		
	}
	int ireviewer = -1;
	while (true) {
		if (GetRtfWord(rtf) == false) return false;
		if(rtf.GroupBegin == true) {
			j = rtf.GroupLevel;
			ireviewer++;
			temps = "";
		}
		else if(rtf.GroupEnd == true) {
			// Falling below the starting level k means the whole reviewer group has closed.
			if(rtf.GroupLevel < k) return true;
			if(rtf.GroupLevel < j) {
				if(ireviewer >= 0) {
					int lenx = temps.Length;
					// A trailing ';' ends the name, so "WordReader;" becomes "WordReader".
					if(lenx > 0 && temps[lenx-1] == ';') temps = temps.Substring(0,lenx-1);
					if(string.Compare(temps,"unknown",true) == 0)temps="";
					for (i=0; i< docGlobal.TotalReviewers; i++) if(string.Compare(docGlobal.reviewer[i].name,temps,true) == 0) break;
					if(i == docGlobal.TotalReviewers) {
						// No case-insensitive name match was found, so a new slot takes the name.
						i = trk.GetReviewerSlot();
						docGlobal.reviewer[i].name = temps;
					}
					docGlobal.reviewer[i].RtfId = ireviewer;
				}
			}
			else if(rtf.IsControlWord == false) temps += rtf.CurWord;
		}
		else if(rtf.IsControlWord == false) temps += rtf.CurWord;

	}
}
}
}
