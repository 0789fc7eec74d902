using System;
using System.IO;

namespace PhotoshopFile
{
    /// <summary>
    /// BinaryWriter always writes little-endian. The overrides reverse the bytes first, so values
    /// land big-endian: Write(0x01020304) emits 01 02 03 04. Byte, char and string writes are not
    /// overridden.
    /// </summary>
    public class BinaryReverseWriter : BinaryWriter
    {
        public BinaryReverseWriter(Stream a_stream) : base(a_stream) { }

        /// <summary>
        /// When true, each overridden write flushes the stream.
        /// </summary>
        public bool AutoFlush = false;

        /// <summary>
        /// Pascal 문자열은 길이가 먼저 나오고, "이름"이 온다. 
        /// 또한, 2바이트로 맞춰지게 된다. 대표적인 예가, 레이어 이름
        /// </summary>
        /// <param name="s"></param>
        public void WritePascalString(string s)
        {
            // The length is stored in one byte, so longer names are cut to 255 characters.
            char[] characterData;

            if (s.Length > 255)
                characterData = s.Substring(0, 255).ToCharArray();
            else
                characterData = s.ToCharArray();

            // 오직 1로만 allocate해야함.
            this.Write((byte)(characterData.Length));
            // Length byte plus data is padded to an even total: "ab" gives 1+2 = 3 bytes and one
            // zero byte, while "abc" gives 4 bytes and no padding.
            // One byte per character, as the length byte counts them: Latin-1, as a reader takes
            // it, and '?' for a character beyond it.
            for (int i = 0; i < characterData.Length; i++)
                this.Write((byte)(characterData[i] < 256 ? characterData[i] : '?'));

            // 패딩을 해줌. 

            var length = (characterData.Length + 1);

            // alignment 확인
            if ((length % 2) == 0)
                return;

            // 패딩 필요
            for (int i = 0; i < (2 - (length % 2)); i++)
                this.Write((byte)0);            

            if (AutoFlush)
                Flush();
        }

        /// <summary>
        /// Big - Endian으로 바꾸어 주는 소스.
        /// </summary>
        public unsafe override void Write(short val)
        {
            SwapBytes((byte*)&val, sizeof(short));

            base.Write(val);

            if (AutoFlush)
                Flush();
        }

        /// <summary>
        /// Big - Endian으로 바꾸어 주는 소스.
        /// </summary>
        public unsafe override void Write(int val)
        {
            SwapBytes((byte*)&val, sizeof(int));

            base.Write(val);

            if (AutoFlush)
                Flush();
        }

        /// <summary>
        /// Big - Endian으로 바꾸어 주는 소스.
        /// </summary>
        public unsafe override void Write(long val)
        {
            SwapBytes((byte*)&val, sizeof(long));

            base.Write(val);

            if (AutoFlush)
                Flush(); 
        }

        /// <summary>
        /// Big - Endian으로 바꾸어 주는 소스.
        /// </summary>
        public unsafe override void Write(ushort val)
        {
            SwapBytes((byte*)&val, sizeof(ushort));

            base.Write(val);

            if (AutoFlush)
                Flush();
        }

        /// <summary>
        /// Big - Endian으로 바꾸어 주는 소스.
        /// </summary>
        public unsafe override void Write(uint val)
        {
            SwapBytes((byte*)&val, sizeof(uint));

            base.Write(val);

            if (AutoFlush)
                Flush();
        }

        /// <summary>
        /// Big - Endian으로 바꾸어 주는 소스.
        /// </summary>
        public unsafe override void Write(ulong val)
        {
            SwapBytes((byte*)&val, sizeof(ulong));

            base.Write(val);

            if (AutoFlush)
                Flush();
        }

        /// <summary>
        /// 메모리 Byte 순서 변경.
        /// </summary>
        protected unsafe void SwapBytes(byte* ptr, int nLength)
        {
            // Reverses the bytes in place. With an odd nLength, the middle byte stays where it is.
            for (long i = 0; i < (nLength / 2); i++)
            {
                byte tmp = *(ptr + i);

                *(ptr + i) = *(ptr + nLength - i - 1);
                *(ptr + nLength - i - 1) = tmp;
            }
        }
    }
}
