/*
 * Produces the encryption values for a document. An in-class MD5 (MdBegin, MdPass, MdEnd,
 * MdTransform) builds the file ID, the owner and user strings, the document key and the per-object
 * keys. The data itself is encrypted with RC4, or with AES through CryptoAPI when e.DoAes is set.
 * SetFileId has to run before SetPasswordStrings, because the user string and the key both hash
 * e.FileId. SetPasswordStrings fills e.OwnerString before GetUserStr reads it and writes e.EncKey,
 * which EncryptString then uses to derive each object's key.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace DORRINIX
{
    internal class CEnc : COp
    {
        /// <summary>
        /// Set only by EncError, together with MsgDesc.
        /// </summary>
        internal int ErrorCode;
        internal string MsgDesc;
        /// <summary>
        /// Fixed 32-byte table. A password shorter than 32 bytes is filled out from the start of
        /// this table, so a 3-byte password takes PaddingStr[0..28].
        /// </summary>
        private byte[] PaddingStr;

        internal CEnc(PDFPdn Pdn)
            : base(Pdn)
        {
            PaddingStr = new byte[] {
   0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41,
   0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
   0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80,
   0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A };

            MsgDesc = "";
        }//CEnc

        /// <summary>
        /// Encrypts text[0..TextLen) with a 128-bit AES key through CryptoAPI. On success text is
        /// rewritten as a 16-byte random IV followed by the ciphertext, and TextLen grows by 16.
        /// The provider pads the last block, so text must hold at least AesLen bytes: for TextLen
        /// 20 that is 16 IV bytes plus 32 ciphertext bytes, 48 in all. Returns false if the
        /// context, key import, IV or encryption fails, and text is left unchanged. Handles are
        /// released on every path.
        /// </summary>
        internal bool AES(byte[] text, ref int TextLen, byte[] key, int KeyLen)
        {
            bool res = false;
            int DataLen = 16;
            IntPtr CryptProv = IntPtr.Zero;
            IntPtr CyptKey = IntPtr.Zero;
            StrKeyData Kdata = new StrKeyData();
            Kdata.pkInfo.bType = 8;
            Kdata.pkInfo.bVersion = 2;
            Kdata.pkInfo.reserved = 0;
            Kdata.pkInfo.aiKeyAlg = CALG_AES_128;
            Kdata.len = KeyLen;
            Kdata.KeyBytes = key;

            // The first acquire needs no key container. A second attempt with a named container is
            // made only when the first fails with NTE_BAD_KEYSET.
            if (Win32.CryptAcquireContext(out CryptProv, IntPtr.Zero, IntPtr.Zero, 24, CRYPT_VERIFYCONTEXT) ||
               (NTE_BAD_KEYSET == Win32.GetLastError() && Win32.CryptAcquireContext(out CryptProv, "tempcontainer", IntPtr.Zero, 24, 0xF0000008)))
            {
                if (CryptProv != IntPtr.Zero)
                {
                    // Kdata carries the raw key bytes as a key blob, so the provider imports them
                    // as they are, with no derivation.
                    if (Win32.CryptImportKey(CryptProv, ref Kdata, 28, IntPtr.Zero, 0, out CyptKey) != true)
                    {
                        e.OurPrintf("key retrieval error: ", hex((int)Win32.GetLastError()));
                    }
                    else if (CyptKey != IntPtr.Zero)
                    {
                        // Parameter 1 of CryptGetKeyParam is the IV the key will use. A random IV
                        // is set, then read back before encrypting so it can be stored in front of
                        // the ciphertext.
                        DataLen = 16;
                        byte[] DceBuff = new byte[16];
                        using (RandomNumberGenerator Rng = RandomNumberGenerator.Create()) Rng.GetBytes(DceBuff);
                        if (Win32.CryptSetKeyParam(CyptKey, 1, DceBuff, 0) &&
                            Win32.CryptGetKeyParam(CyptKey, 1, DceBuff, ref DataLen, 0) == true)
                        {
                            // One spare block beyond TextLen gives CryptEncrypt room for its
                            // padding, and the buffer length passed is TextLen + 16.
                            byte[] DatBuff = new byte[TextLen + 16 + 1];
                            Array.Copy(text, 0, DatBuff, 0, TextLen);

                            // Passing true as the final flag makes this single call pad and
                            // encrypt everything. TextLen comes back as the ciphertext length.
                            if (Win32.CryptEncrypt(CyptKey, IntPtr.Zero, true, 0, DatBuff, ref TextLen, TextLen + 16) != true)
                            {
                                e.OurPrintf("key retrieval error: ", hex((int)Win32.GetLastError()));
                            }
                            else
                            {
                                // The stored IV is the value read back from the key, so it is the
                                // same IV that CryptEncrypt just used.
                                Array.Copy(DceBuff, 0, text, 0, 16);
                                Array.Copy(DatBuff, 0, text, 16, TextLen);
                                TextLen = TextLen + 16;
                                res = true;
                            }
                        }
                    }
                }//crypt prov
            }//crypt acquire

            // Cleanup runs whichever step failed, and the key is destroyed before its provider is
            // released.
            if (CyptKey != IntPtr.Zero) Win32.CryptDestroyKey(CyptKey);
            if (CryptProv != IntPtr.Zero) Win32.CryptReleaseContext(CryptProv, 0);
            return res;
        }//AES

        /// <summary>
        /// Gives the largest AES output for len input bytes: the whole blocks, one padding block
        /// and the IV block. For len 20 that is (1+2)*16 = 48. For len 32 it is (2+2)*16 = 64,
        /// since an exact multiple of 16 still gets a padding block. Without e.DoAes, RC4 keeps the
        /// length, so len is returned as it is.
        /// </summary>
        internal int AesLen(int len)
        {
            if (e.DoAes)
            {
                int blocks = len / 16;
                return ((blocks + 2) * 16);
            }

            return len;
        }//AesLen

        /// <summary>
        /// Stores the code and text, shows the text in a message box and always returns false, so a
        /// caller can return it as its own failure result.
        /// </summary>
        private bool EncError(int msg, string desc)
        {
            ErrorCode = msg;
            MsgDesc = desc;
            MessageBox.Show(MsgDesc, "", MessageBoxButtons.OK);
            return false;
        }//EncError

        /// <summary>
        /// The per-object key is the MD5 of the first e.EncKeyLen bytes of e.EncKey, the low three
        /// bytes of obj and the low two bytes of rev, each little-endian. Four extra bytes are
        /// added when e.DoAes is set. str is then encrypted in place. With AES the data grows as
        /// AesLen describes and StrLen is updated; with RC4 the length stays the same and only part
        /// of the 16-byte digest serves as the key.
        /// </summary>
        internal void EncryptString(byte[] str, ref int StrLen, int obj, uint rev)
        {
            byte[] StrKey = new byte[16];
            ClsMd5 md = MdBegin();

            for (int I = 0; I < e.EncKeyLen; I++)
            {
                MdPass(md, e.EncKey[I]);
            }

            MdPass(md, (byte)(obj & 0x0FF));
            MdPass(md, (byte)((obj >> 8) & 0x0FF));
            MdPass(md, (byte)((obj >> 16) & 0x0FF));
            MdPass(md, (byte)(rev & 0x0FF));
            MdPass(md, (byte)(rev >> 8 & 0x0FF));
            if (e.DoAes)
            {
                MdPass(md, (byte)'s');
                MdPass(md, (byte)'A');
                MdPass(md, (byte)'l');
                MdPass(md, (byte)'T');
            }

            MdEnd(md, StrKey);

            // The RC4 key length is 16 when e.EncKeyLen is 16 or more and 10 otherwise, so
            // e.EncKeyLen 5 uses StrKey[0..9].
            if (e.DoAes) AES(str, ref StrLen, StrKey, e.EncKeyLen);
            else RC4(str, StrLen, StrKey, (e.EncKeyLen >= 16) ? 16 : 10);
        }//EncryptString

        /// <summary>
        /// Only the low byte of each char is encrypted, so chars above 255 lose their high byte.
        /// The 32 spare bytes cover the AES padding block and the IV. str itself must be long
        /// enough for the grown StrLen, because the result is copied back for the new length.
        /// </summary>
        internal void EncryptString(char[] str, ref int StrLen, int obj, uint rev)
        {
            // conversion of char sequence to bytes in order to use AES is needed
            byte[] tmpstr;
            tmpstr = new byte[StrLen + 32]; // take in account cipher block and IV
            int i;

            for (i = 0; i < StrLen; i++)
            {
                tmpstr[i] = (byte)str[i];
            }

            EncryptString(tmpstr, ref StrLen, obj, rev);

            for (i = 0; i < StrLen; i++)
            {
                str[i] = (char)tmpstr[i];
            }
        }//EncryptString

        /// <summary>
        /// F1 to F4 are the four MD5 round functions. F2 reuses F1 with rotated arguments, which
        /// gives y ^ (z &amp; (x ^ y)).
        /// </summary>
        internal uint F1(uint x, uint y, uint z)
        {
            return z ^ (x & (y ^ z));
        }//F1

        internal uint F2(uint x, uint y, uint z)
        {
            return F1(z, x, y);
        }//F2

        internal uint F3(uint x, uint y, uint z)
        {
            return x ^ y ^ z;
        }//F3

        internal uint F4(uint x, uint y, uint z)
        {
            return y ^ (x | ~z);
        }//F4

        /// <summary>
        /// Builds the 32-byte owner string into OwnStr. The owner password is used, or the user
        /// password when the owner one is empty; it is padded to 32 bytes and hashed with MD5, and
        /// the digest is rehashed 50 times when KeyLen is 16 or more. The first KeyLen bytes of
        /// that digest become the RC4 key that encrypts the padded user password. With KeyLen 16 or
        /// more, the result is encrypted 19 more times with keys whose bytes are XORed with 1
        /// through 19. KeyLen must lie between 1 and 16, because Res and KeyStr hold 16 bytes.
        /// </summary>
        internal void GetOwnerStr(string OwnPass, string UserPass, byte[] OwnStr, bool aes, int KeyLen)
        {
            int J, I;
            byte[] Pass = new byte[50];
            byte[] Res = new byte[16];
            byte[] KeyStr = new byte[16];

            if (OwnPass.Length == 0) OwnPass = UserPass;

            for (I = 0; I < OwnPass.Length && I < 32; I++)
            {
                Pass[I] = (byte)OwnPass[I];
            }//for I

            J = I;
            for (I = J; I < 32; I++)
            {
                Pass[I] = PaddingStr[I - J];
            }//for I

            ClsMd5 md = MdBegin();

            for (I = 0; I < 32; I++)
            {
                MdPass(md, Pass[I]);
            }//for I

            MdEnd(md, Res);

            // Each of the 50 rounds hashes all 16 bytes of the previous digest, whatever KeyLen
            // is.
            if (KeyLen >= 16)
            {
                for (I = 0; I < 50; I++)
                {
                    md = MdBegin();

                    for (J = 0; J < 16; J++)
                    {
                        MdPass(md, Res[J]);
                    }//for J

                    MdEnd(md, Res);
                }//for I
            }//if KeyLen

            for (I = 0; I < UserPass.Length && I < 32; I++)
            {
                Pass[I] = (byte)UserPass[I];
            }//for I

            J = I;
            for (I = J; I < 32; I++)
            {
                Pass[I] = PaddingStr[I - J];
            }//for I

            // Pass now holds the padded user password, which is the plaintext of the owner string.
            RC4(Pass, 32, Res, KeyLen);

            if (KeyLen >= 16)
            {
                for (I = 0; I < 19; I++)
                {
                    for (J = 0; J < KeyLen; J++)
                    {
                        KeyStr[J] = (byte)(Res[J] ^ (byte)(I + 1));
                    }

                    RC4(Pass, 32, KeyStr, KeyLen);
                }//for I
            }//if KeyLen

            for (I = 0; I < 32; I++)
            {
                OwnStr[I] = Pass[I];
            }//for I
        }//GetOwnerStr

        /// <summary>
        /// Fills key with the document key from MakeEncKey, then builds the 32-byte user string.
        /// For KeyLen 16 or more, the MD5 of the padding table and the first IdLen bytes of id is
        /// RC4-encrypted with key. It is then encrypted 19 more times with XOR-varied keys, as in
        /// GetOwnerStr, and bytes 16 to 31 are zeroed. For shorter keys, the padding table itself
        /// is RC4-encrypted with key. OwnStr must already hold the owner string, and UserStr needs
        /// 32 bytes.
        /// </summary>
        internal void GetUserStr(string UserPass, uint PermVal, byte[] OwnStr, byte[] id, int IdLen, byte[] UserStr, byte[] key,
           bool aes, int KeyLen)
        {
            MakeEncKey(UserPass, PermVal, OwnStr, id, IdLen, key, aes, KeyLen);

            if (KeyLen >= 16)
            {
                byte[] KeyStr = new byte[16];
                int I;
                ClsMd5 md = MdBegin();

                for (I = 0; I < 32; I++)
                {
                    MdPass(md, PaddingStr[I]);
                }//for I

                for (I = 0; I < IdLen; I++)
                {
                    MdPass(md, id[I]);
                }//for I

                MdEnd(md, UserStr);
                RC4(UserStr, 16, key, KeyLen);

                for (I = 0; I < 19; I++)
                {
                    for (int j = 0; j < KeyLen; j++)
                    {
                        KeyStr[j] = (byte)(key[j] ^ (byte)(I + 1));
                    }

                    RC4(UserStr, 16, KeyStr, KeyLen);
                }//for i

                // Only 16 bytes carry the encrypted digest. The rest are zeroed so the string is
                // still 32 bytes and holds no leftover data.
                for (I = 16; I < 32; I++) UserStr[I] = 0;
            }//if KeyLen

            else
            {
                for (int I = 0; I < 32; I++)
                {
                    UserStr[I] = PaddingStr[I];
                }

                RC4(UserStr, 32, key, KeyLen);
            }//else
        }//GetUserStr

        /// <summary>
        /// Writes the first KeyLen bytes of the document key into key. The key is the MD5 of the
        /// padded password, all 32 bytes of OwnStr, PermVal as four little-endian bytes and the
        /// first IdLen bytes of id. With KeyLen 16 or more, the first KeyLen bytes of the digest
        /// are rehashed 50 times before the copy. Changing any input, the owner string and file ID
        /// included, changes the key.
        /// </summary>
        internal void MakeEncKey(string password, uint PermVal, byte[] OwnStr, byte[] id, int IdLen, byte[] key,
           bool aes, int KeyLen)
        {
            byte[] Userpass = new byte[50];
            byte[] res = new byte[16];

            int I;
            for (I = 0; I < password.Length && I < 32; I++)
            {
                Userpass[I] = (byte)password[I];
            }//for I

            int J = I;
            for (I = J; I < 32; I++)
            {
                Userpass[I] = PaddingStr[I - J];
            }//for i

            ClsMd5 md = MdBegin();

            for (I = 0; I < 32; I++)
            {
                MdPass(md, Userpass[I]);
            }//for I

            for (I = 0; I < 32; I++)
            {
                MdPass(md, OwnStr[I]);
            }//for I

            // Bytes go in least significant first, so PermVal 0x12345678 is hashed as 78 56 34 12.
            MdPass(md, (byte)(PermVal & 0xFF));
            MdPass(md, (byte)((PermVal >> 8) & 0xFF));
            MdPass(md, (byte)((PermVal >> 16) & 0xFF));
            MdPass(md, (byte)((PermVal >> 24) & 0xFF));

            for (I = 0; I < IdLen; I++)
            {
                MdPass(md, id[I]);
            }//for I

            MdEnd(md, res);

            if (KeyLen >= 16)
            {
                for (I = 0; I < 50; I++)
                {
                    md = MdBegin();

                    for (J = 0; J < KeyLen; J++)
                    {
                        MdPass(md, res[J]);
                    }//for J

                    MdEnd(md, res);
                }//for I
            }//if KeyLen

            for (I = 0; I < KeyLen; I++)
            {
                key[I] = res[I];
            }//for I
        }//MakeEncKey

        /// <summary>
        /// Adds the round function and data, which already includes the round constant, then
        /// rotates left by s bits and adds x. STEP2 to STEP4 differ only in the round function they
        /// call.
        /// </summary>
        internal void MD5STEP1(ref uint w, uint x, uint y, uint z, uint data, uint s)
        {
            w += F1(x, y, z) + data;
            w = (w << (int)s | (w & 0xffffffff) >> (32 - (int)s));
            w += x;
        }//MD5STEP1 

        internal void MD5STEP2(ref uint w, uint x, uint y, uint z, uint data, uint s)
        {
            w += F2(x, y, z) + data;
            w = (w << (int)s | (w & 0xffffffff) >> (32 - (int)s));
            w += x;
        }//MD5STEP2

        internal void MD5STEP3(ref uint w, uint x, uint y, uint z, uint data, uint s)
        {
            w += F3(x, y, z) + data;
            w = (w << (int)s | (w & 0xffffffff) >> (32 - (int)s));
            w += x;
        }//MD5STEP3

        internal void MD5STEP4(ref uint w, uint x, uint y, uint z, uint data, uint s)
        {
            w += F4(x, y, z) + data;
            w = (w << (int)s | (w & 0xffffffff) >> (32 - (int)s));
            w += x;
        }//MD5STEP4

        /// <summary>
        /// Returns a fresh MD5 state with the standard initial chaining words, a zero bit count and
        /// an empty block. Each hash needs its own state from here, because MdPass ORs bytes into
        /// data and relies on it starting at zero.
        /// </summary>
        internal ClsMd5 MdBegin()
        {
            ClsMd5 md = new ClsMd5();

            md.buf[0] = 0x67452301;
            md.buf[1] = 0xefcdab89;
            md.buf[2] = 0x98badcfe;
            md.buf[3] = 0x10325476;

            md.count[0] = 0;
            md.count[1] = 0;

            for (int i = 0; i < 16; i++)
            {
                md.data[i] = 0;
            }//for i

            md.pos = 0;

            return md;
        }//MdBegin

        /// <summary>
        /// Pads and finishes the hash, then writes the four chaining words little-endian into the
        /// first 16 bytes of hash. The bit count is copied before padding, because the padding
        /// bytes also pass through MdPass and raise it. If pos is already past 56 when 0x80 is
        /// added, the zero loop runs to the end of that block and stops at 56 in the next one.
        /// </summary>
        private void MdEnd(ClsMd5 md, byte[] hash)
        {
            uint[] bits = new uint[2];

            int i;
            for (i = 0; i < 2; i++)
            {
                bits[i] = (uint)md.count[i];
            }//for i

            MdPass(md, 0x80);

            while (md.pos != 56)
            {
                MdPass(md, 0);
            }//while

            // The eight length bytes bring pos to 64, which makes MdPass process the last block.
            for (i = 0; i < 2; i++)
            {
                MdPass(md, (byte)(bits[i] & 0xff));
                MdPass(md, (byte)((bits[i] >> 8) & 0xff));
                MdPass(md, (byte)((bits[i] >> 16) & 0xff));
                MdPass(md, (byte)((bits[i] >> 24) & 0xff));
            }//for i

            for (i = 0; i < 4; i++)
            {
                hash[4 * i] = (byte)(md.buf[i] & 0xff);
                hash[4 * i + 1] = (byte)((md.buf[i] >> 8) & 0xff);
                hash[4 * i + 2] = (byte)((md.buf[i] >> 16) & 0xff);
                hash[4 * i + 3] = (byte)((md.buf[i] >> 24) & 0xff);
            }//for i
        }//MdEnd

        /// <summary>
        /// Adds one byte to the current 64-byte block, packing four bytes per word in little-endian
        /// order: pos 5 lands in data[1] at bits 8 to 15. A full block is transformed into buf and
        /// then cleared. count holds the total length in bits as a 64-bit value, low word first.
        /// </summary>
        private void MdPass(ClsMd5 md, byte chr)
        {
            md.data[md.pos / 4] |= ((uint)chr) << (8 * (md.pos % 4));

            md.pos++;

            if (md.pos >= 64)
            {
                MdTransform(md.buf, md.data);

                md.pos = 0;

                for (int i = 0; i < 16; i++)
                {
                    md.data[i] = 0;
                }//for i
            }//if

            uint count = md.count[0];
            md.count[0] += 8;

            // When the low word wraps, it is smaller after adding 8; for example 0xFFFFFFF8
            // becomes 0. That carries one into the high word.
            if ((count & 0xffffffff) > (md.count[0] & 0xffffffff)) md.count[1]++;
        }//MdPass

        /// <summary>
        /// Performs one MD5 compression of a 16-word block: four rounds of 16 steps run on copies
        /// of the chaining words, and the results are added back into buf.
        /// </summary>
        private void MdTransform(uint[] buf, uint[] data)
        {
            uint a = buf[0], b = buf[1], c = buf[2], d = buf[3];

            /* Round 1 */
            MD5STEP1(ref a, b, c, d, data[0] + 0xd76aa478, 7);
            MD5STEP1(ref d, a, b, c, data[1] + 0xe8c7b756, 12);
            MD5STEP1(ref c, d, a, b, data[2] + 0x242070db, 17);
            MD5STEP1(ref b, c, d, a, data[3] + 0xc1bdceee, 22);
            MD5STEP1(ref a, b, c, d, data[4] + 0xf57c0faf, 7);
            MD5STEP1(ref d, a, b, c, data[5] + 0x4787c62a, 12);
            MD5STEP1(ref c, d, a, b, data[6] + 0xa8304613, 17);
            MD5STEP1(ref b, c, d, a, data[7] + 0xfd469501, 22);
            MD5STEP1(ref a, b, c, d, data[8] + 0x698098d8, 7);
            MD5STEP1(ref d, a, b, c, data[9] + 0x8b44f7af, 12);
            MD5STEP1(ref c, d, a, b, data[10] + 0xffff5bb1, 17);
            MD5STEP1(ref b, c, d, a, data[11] + 0x895cd7be, 22);
            MD5STEP1(ref a, b, c, d, data[12] + 0x6b901122, 7);
            MD5STEP1(ref d, a, b, c, data[13] + 0xfd987193, 12);
            MD5STEP1(ref c, d, a, b, data[14] + 0xa679438e, 17);
            MD5STEP1(ref b, c, d, a, data[15] + 0x49b40821, 22);

            /* Round 2 */
            MD5STEP2(ref a, b, c, d, data[1] + 0xf61e2562, 5);
            MD5STEP2(ref d, a, b, c, data[6] + 0xc040b340, 9);
            MD5STEP2(ref c, d, a, b, data[11] + 0x265e5a51, 14);
            MD5STEP2(ref b, c, d, a, data[0] + 0xe9b6c7aa, 20);
            MD5STEP2(ref a, b, c, d, data[5] + 0xd62f105d, 5);
            MD5STEP2(ref d, a, b, c, data[10] + 0x02441453, 9);
            MD5STEP2(ref c, d, a, b, data[15] + 0xd8a1e681, 14);
            MD5STEP2(ref b, c, d, a, data[4] + 0xe7d3fbc8, 20);
            MD5STEP2(ref a, b, c, d, data[9] + 0x21e1cde6, 5);
            MD5STEP2(ref d, a, b, c, data[14] + 0xc33707d6, 9);
            MD5STEP2(ref c, d, a, b, data[3] + 0xf4d50d87, 14);
            MD5STEP2(ref b, c, d, a, data[8] + 0x455a14ed, 20);
            MD5STEP2(ref a, b, c, d, data[13] + 0xa9e3e905, 5);
            MD5STEP2(ref d, a, b, c, data[2] + 0xfcefa3f8, 9);
            MD5STEP2(ref c, d, a, b, data[7] + 0x676f02d9, 14);
            MD5STEP2(ref b, c, d, a, data[12] + 0x8d2a4c8a, 20);

            /* Round 3 */
            MD5STEP3(ref a, b, c, d, data[5] + 0xfffa3942, 4);
            MD5STEP3(ref d, a, b, c, data[8] + 0x8771f681, 11);
            MD5STEP3(ref c, d, a, b, data[11] + 0x6d9d6122, 16);
            MD5STEP3(ref b, c, d, a, data[14] + 0xfde5380c, 23);
            MD5STEP3(ref a, b, c, d, data[1] + 0xa4beea44, 4);
            MD5STEP3(ref d, a, b, c, data[4] + 0x4bdecfa9, 11);
            MD5STEP3(ref c, d, a, b, data[7] + 0xf6bb4b60, 16);
            MD5STEP3(ref b, c, d, a, data[10] + 0xbebfbc70, 23);
            MD5STEP3(ref a, b, c, d, data[13] + 0x289b7ec6, 4);
            MD5STEP3(ref d, a, b, c, data[0] + 0xeaa127fa, 11);
            MD5STEP3(ref c, d, a, b, data[3] + 0xd4ef3085, 16);
            MD5STEP3(ref b, c, d, a, data[6] + 0x04881d05, 23);
            MD5STEP3(ref a, b, c, d, data[9] + 0xd9d4d039, 4);
            MD5STEP3(ref d, a, b, c, data[12] + 0xe6db99e5, 11);
            MD5STEP3(ref c, d, a, b, data[15] + 0x1fa27cf8, 16);
            MD5STEP3(ref b, c, d, a, data[2] + 0xc4ac5665, 23);

            /* Round 4 */
            MD5STEP4(ref a, b, c, d, data[0] + 0xf4292244, 6);
            MD5STEP4(ref d, a, b, c, data[7] + 0x432aff97, 10);
            MD5STEP4(ref c, d, a, b, data[14] + 0xab9423a7, 15);
            MD5STEP4(ref b, c, d, a, data[5] + 0xfc93a039, 21);
            MD5STEP4(ref a, b, c, d, data[12] + 0x655b59c3, 6);
            MD5STEP4(ref d, a, b, c, data[3] + 0x8f0ccc92, 10);
            MD5STEP4(ref c, d, a, b, data[10] + 0xffeff47d, 15);
            MD5STEP4(ref b, c, d, a, data[1] + 0x85845dd1, 21);
            MD5STEP4(ref a, b, c, d, data[8] + 0x6fa87e4f, 6);
            MD5STEP4(ref d, a, b, c, data[15] + 0xfe2ce6e0, 10);
            MD5STEP4(ref c, d, a, b, data[6] + 0xa3014314, 15);
            MD5STEP4(ref b, c, d, a, data[13] + 0x4e0811a1, 21);
            MD5STEP4(ref a, b, c, d, data[4] + 0xf7537e82, 6);
            MD5STEP4(ref d, a, b, c, data[11] + 0xbd3af235, 10);
            MD5STEP4(ref c, d, a, b, data[2] + 0x2ad7d2bb, 15);
            MD5STEP4(ref b, c, d, a, data[9] + 0xeb86d391, 21);

            buf[0] += a;
            buf[1] += b;
            buf[2] += c;
            buf[3] += d;
        }//MdTransform

        /// <summary>
        /// Builds the 256-entry RC4 state from the first KeyLen bytes of key, repeating them as
        /// needed. It then XORs each of the first TextLen bytes of text with the keystream.
        /// Encrypting and decrypting are the same operation. KeyLen must be at least 1 because of I
        /// % KeyLen. The state is rebuilt on every call, so each call starts the keystream over.
        /// </summary>
        internal void RC4(byte[] text, int TextLen, byte[] key, int KeyLen)
        {
            int I, X, Y;
            int[] x = new int[256];

            for (I = 0; I < 256; I++)
            {
                x[I] = I;
            }//for I

            int j = 0;
            for (I = 0; I < 256; I++)
            {
                j = (j + x[I] + key[I % KeyLen]) % 256;
                Y = x[I];
                x[I] = x[j];
                x[j] = Y;
            }//for I

            j = X = 0;
            for (I = 0; I < TextLen; I++)
            {
                j = (j + 1) % 256;
                X = (X + x[j]) % 256;
                Y = x[X];
                x[X] = x[j];
                x[j] = Y;
                byte j2 = (byte)(x[(x[j] + x[X]) % 256]);
                text[I] = (byte)(text[I] ^ j2);
            }//for
        }//RC4

        /// <summary>
        /// Sets e.FileId to the MD5 of the low bytes of the characters of e.OutFile, so the same
        /// output name always yields the same 16-byte ID.
        /// </summary>
        internal void SetFileId()
        {
            ClsMd5 md = MdBegin();
            for (int I = 0; I < e.OutFile.Length; I++)
            {
                MdPass(md, (byte)e.OutFile[I]);
            }//for I

            MdEnd(md, e.FileId);
        }//SetFileId

        /// <summary>
        /// The owner string is built first, since GetUserStr hashes e.OwnerString into the key.
        /// GetUserStr also writes e.EncKey, and e.FileId is hashed as a 16-byte ID.
        /// </summary>
        internal void SetPasswordStrings(string OwnPass, string UserPass)
        {
            GetOwnerStr(OwnPass, UserPass, e.OwnerString, e.DoAes, e.EncKeyLen);
            GetUserStr(UserPass, e.PermFlagsOrg, e.OwnerString, e.FileId, 16,
                e.UserString, e.EncKey, e.DoAes, e.EncKeyLen);
        }//SetPasswordStrings

        /// <summary>
        /// Running MD5 state. pos is the byte offset in the current block (0 to 63), buf holds the
        /// four chaining words, count the bit length as low and high words, and data the block as
        /// 16 little-endian words.
        /// </summary>
        internal class ClsMd5
        {
            internal int pos;
            internal uint[] buf = new uint[4];
            internal uint[] count = new uint[2];
            internal uint[] data = new uint[16];
        }//class ClsMd5
    }//class CEnc
}
