using System;
using Microsoft.Win32;
namespace WebControlCS
{
	//     설명	:	레지스트리 처리 관련 공용 메소드

	//-- <summary> **************************클래스 설명************************ *
	//-- 레지스트리 관련 처리 메소드를 제공하는 클랙스이다.                   *
	//-- </summary> ************************************************************ *
	public class RegistryEditor
	{

		//-- 에러 메시지 리턴
		public string strRegError;

		//================================================
		//=BinaryValue 관련 메소드
		//================================================

		//-- <summary>
		//-- 모듈설명      : 지정된 레지스터리의 Binary Value에 해당 값을 설정한다.
		//-- </summary>
		//-- <param name="hiveKey">레지스트리 HiveKey</param>
		//-- <param name="strSubKey">탐색할 SubKey</param>
		//-- <param name="strValue">값이름</param>
		//-- <param name="nnData">바이너리 데이터</param> 
		public void BinaryValueSet(RegistryKey hiveKey, string strSubKey, string strValue, byte[] nnData)
		{
			RegistryKey key = null;
			try
			{
				// CreateSubKey opens the subkey for writing and creates it if missing. A byte
				// array is stored as a binary value.
				key = hiveKey.CreateSubKey(strSubKey);
				if (key == null)
				{
					// The caller keeps hiveKey open only on this path and on exceptions. Every
					// successful call closes it, so it cannot be reused afterwards.
					return;
				}
				key.SetValue(strValue, nnData);
				key.Close();
				hiveKey.Close();
			}
			catch (Exception exc)
			{
				// strRegError holds the last exception message and is reset to null only after a
				// full success.
				strRegError = exc.Message;
				return;
			}
			strRegError = null;
		}

		//-- <summary>
		//-- 모듈설명      : 지정된 레지스터리의 Binary Value 를 반환한다.
		//-- </summary>
		//-- <param name="hiveKey">레지스트리 HiveKey</param>
		//-- <param name="strSubKey">탐색할 SubKey</param>
		//-- <param name="binValue">값이름</param> 
		//-- <returns>바이너리 Value</returns>
		public byte[] BinaryValueGet(RegistryKey hiveKey, string strSubKey, string binValue)
		{
			object objRetValue = null;
			RegistryKey key = null;
			try
			{
				key = hiveKey.OpenSubKey(strSubKey);
				// A missing subkey or value returns null without touching strRegError, so check
				// the return value rather than the error.
				if (key == null)
				{
					return null;
				}
				objRetValue = key.GetValue(binValue);
				if (objRetValue == null)
				{
					return null;
				}
				key.Close();
				hiveKey.Close();
			}
			catch (Exception exc)
			{
				strRegError = exc.Message;
				return null;
			}
			strRegError = null;
			// The cast runs outside the try, so a value that is not binary throws to the caller.
			return (byte[])objRetValue;
		}

		//================================================
		//=DWORDValue 관련 메소드
		//================================================

		//-- <summary>
		//-- 모듈설명      : 지정된 레지스터리의 DWORD Value 에 해당 값을 설정한다.
		//-- </summary>
		//-- <param name="hiveKey">레지스트리 HiveKey</param>
		//-- <param name="strSubKey">탐색할 SubKey</param>
		//-- <param name="strValue">값이름</param>
		//-- <param name="dwData">설정할 값</param> 
		public void DWORDValueSet(RegistryKey hiveKey, string strSubKey, string strValue, int dwData)
		{
			RegistryKey key = null;
			try
			{
				key = hiveKey.CreateSubKey(strSubKey);
				if (key == null)
				{
					return;
				}
				// An int is stored as a DWORD value.
				key.SetValue(strValue, dwData);
				key.Close();
				hiveKey.Close();
			}
			catch (Exception exc)
			{
				strRegError = exc.Message;
				return;
			}
			strRegError = null;
		}

		//-- <summary>
		//-- 모듈설명      : 지정된 레지스터리의 DWORD Value 를 반환
		//-- </summary>
		//-- <param name="hiveKey">레지스트리 HiveKey</param>
		//-- <param name="strSubKey">탐색할 SubKey</param>
		//-- <param name="dwValue">값이름</param> 
		//-- <returns> DWORD 형의 Value </returns>
		public uint DWORDValueGet(RegistryKey hiveKey, string strSubKey, string dwValue)
		{
			object objRetValue = null;
			RegistryKey key = null;
			try
			{
				key = hiveKey.OpenSubKey(strSubKey);
				if (key == null)
				{
					// Zero is also returned for a missing subkey or value, so it cannot be told
					// apart from a stored zero.
					return 0;
				}
				objRetValue = key.GetValue(dwValue);
				if (objRetValue == null)
				{
					return 0;
				}
				key.Close();
				hiveKey.Close();
			}
			catch (Exception exc)
			{
				strRegError = exc.Message;
				return 0;
			}
			strRegError = null;
			// Parsing runs outside the try. A DWORD is returned as its unsigned bit pattern; other
			// text that is not a non-negative integer throws to the caller.
			if (objRetValue is int)
			{
				return unchecked((uint)(int)objRetValue);
			}
			return uint.Parse(objRetValue.ToString());
		}


		//================================================
		//= 레지스터리 제어 및 삭제 관련 메소드
		//================================================

		//-- <summary>
		//-- 모듈설명      : 레지스터리에 SubKey를 생성
		//-- </summary>
		//-- <param name="hiveKey">레지스트리 HiveKey</param>
		//-- <param name="strSubKey">생성할 SubKey</param> 
		public void RegidtryCreateSubKey(RegistryKey hiveKey, string strSubKey)
		{
			RegistryKey key = null;
			try
			{
				key = hiveKey.CreateSubKey(strSubKey);
				if (key == null)
				{
					return;
				}
				key.Close();
				hiveKey.Close();
			}
			catch (Exception exc)
			{
				strRegError = exc.Message;
				return;
			}

			strRegError = null;
		}

		//-- <summary>
		//-- 모듈설명      : 지정된 레지스터리의 정의된 체계를 삭제
		//-- </summary>
		//-- <param name="hiveKey">레지스트리 HiveKey</param>
		//-- <param name="strSubKey">삭제할 SubKey</param> 
		public void RegistryDeleteSubKeyTree(RegistryKey hiveKey, string strSubKey)
		{
			try
			{
				// DeleteSubKeyTree throws if the subkey does not exist, which sets strRegError.
				hiveKey.DeleteSubKeyTree(strSubKey);
				hiveKey.Close();
			}
			catch (Exception exc)
			{
				strRegError = exc.Message;
				return;
			}
			strRegError = null;
		}
		public void RegistryDeleteValue(RegistryKey hiveKey, string strSubKey, string strValue)
		{
			RegistryKey key = null;
			try
			{
				// Write access is required for DeleteValue.
				key = hiveKey.OpenSubKey(strSubKey, true);
				if (key == null)
				{
					return;
				}
				// This throws if the value name does not exist, which sets strRegError.
				key.DeleteValue(strValue);
				key.Close();
				hiveKey.Close();
			}
			catch (Exception exc)
			{
				strRegError = exc.Message;
				return;
			}
			strRegError = null;
		}

		//================================================
		//= 지정된 Value 의 Type을 반환하는 메소드
		//================================================

		//-- <summary>
		//-- 모듈설명      : 레지스터리의 지정된  값의 Type 를 반환
		//-- </summary>
		//-- <param name="hiveKey">레지스트리 HiveKey</param>
		//-- <param name="strSubKey">탐색할 SubKey</param> 
		//-- <param name="strValue">값이름</param> 
		//-- <returns>System.Type</returns>
		public Type RegistryGetValueType(RegistryKey hiveKey, string strSubKey, string strValue)
		{
			RegistryKey key = null;
			object objRetValue = null;
			try
			{
				key = hiveKey.OpenSubKey(strSubKey);
				if (key == null)
				{
					return null;
				}
				objRetValue = key.GetValue(strValue);
				if (objRetValue == null)
				{
					return null;
				}
				key.Close();
				hiveKey.Close();
			}
			catch (Exception exc)
			{
				strRegError = exc.Message;
				return null;
			}
			strRegError = null;
			// Returns the type of the stored data, e.g. Int32 for a DWORD, String for a string
			// value, Byte[] for a binary value.
			return objRetValue.GetType();
		}


		//================================================
		//= StringValue 관련 메소드
		//================================================

		//-- <summary>
		//-- 모듈설명      : 지정된 레지스터리의 String Value 에 해당 값을 설정한다.
		//-- </summary>
		//-- <param name="hiveKey">레지스트리 HiveKey</param>
		//-- <param name="strSubKey">탐색할 SubKey</param>
		//-- <param name="strValue">값이름</param>
		//-- <param name="strData">설정할 값</param> 
		public void StringValueSet(RegistryKey hiveKey, string strSubKey, string strValue, string strData)
		{
			RegistryKey key = null;
			try
			{
				key = hiveKey.CreateSubKey(strSubKey);
				if (key == null)
				{
					return;
				}
				key.SetValue(strValue, strData);
				key.Close();
				hiveKey.Close();
			}
			catch (Exception exc)
			{
				strRegError = exc.Message;
				return;
			}
			strRegError = null;
		}

		//-- <summary>
		//-- 모듈설명      : 지정된 레지스터리의 String Value를 반환한다.
		//-- </summary>
		//-- <param name="hiveKey">레지스트리 HiveKey</param>
		//-- <param name="strSubKey">탐색할 SubKey</param> 
		//-- <param name="strValue">값이름</param> 
		//-- <returns> string 형의 Value </returns>
		public string StringValueGet(RegistryKey hiveKey, string strSubKey, string strValue)
		{
			object objRetValue = null;
			RegistryKey key = null;
			try
			{
				key = hiveKey.OpenSubKey(strSubKey);
				if (key == null)
				{
					return null;
				}
				objRetValue = key.GetValue(strValue);
				if (objRetValue == null)
				{
					return null;
				}
				key.Close();
				hiveKey.Close();
			}
			catch (Exception exc)
			{
				strRegError = exc.Message;
				return null;
			}
			strRegError = null;
			// Values that are not strings come back as their ToString text; a binary value gives
			// "System.Byte[]".
			return objRetValue.ToString();
		}
	}
	//class의 끝
}
