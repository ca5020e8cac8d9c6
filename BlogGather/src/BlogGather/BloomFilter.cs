/*
 * Keeps a fixed-size bit array and marks two positions per string key, so Contains is false for
 * any key never added but can also be true for one never added. Add and Contains both go through
 * getOffset, which takes one index from the low half and one from the high half. The array is
 * static, so every instance shares it and each constructor call replaces it for all of them.
 */
using System;
using System.Collections;

namespace BlogGather
{
    public class BloomFilter
    {
        static BitArray s_bits;
        int m_nSize;
        public BloomFilter(int nSize)
        {
            this.m_nSize = -1;
            // The size must be even so it splits into two equal halves, one per offset; an odd
            // size throws before the shared array is touched.
            if (nSize % 2 == 0)
            {
                s_bits = new BitArray(nSize, false);
                this.m_nSize = nSize;
            }
            else
            {
                throw new Exception("请输入偶数");
            }
        }
        public void Add(string strKey)
        {
            // A null or empty key gives no offsets, so Add throws here while Contains just returns
            // false.
            int[] offsets = getOffset(strKey);
            if (offsets != null)
            {
                SetBit(offsets[0]);
                SetBit(offsets[1]);
            }
            else
            {
                throw new Exception("offset为null,请重新检查……");
            }
        }
        public bool Contains(string strKey)
        {
            int[] offsets = getOffset(strKey);
            if (offsets != null && GetBit(offsets[0]) && GetBit(offsets[1]))
            {
                return true;
            }
            return false;
        }
        bool GetBit(int nIndex)
        {
            return s_bits[nIndex];
        }
        bool SetBit(int nIndex)
        {
            if (s_bits[nIndex])
            {
                return false;
            }
            s_bits[nIndex] = true;
            return true;
        }

        public int[] getOffset(string strKey)
        {
            if (!string.IsNullOrEmpty(strKey))
            {
                int[] offsets = new int[2];
                String strHash = GetStringHash(strKey).ToString();
                int nHash = OneAtATimeHash(strHash);
                // With size 100, half is 50 and nHash % 50 lies in -49..49; subtracting 1 and
                // taking Abs gives 0..50.
                int nIndex = Math.Abs(nHash % (this.m_nSize / 2) - 1);
                offsets[0] = nIndex;
                nHash = ApHash(strKey);
                // With size 100 this is 100 - (0..49) - 1, so the second offset lies in 50..99.
                nIndex = this.m_nSize - Math.Abs(nHash % (this.m_nSize / 2)) - 1;
                offsets[1] = nIndex;
                return offsets;
            }
            return null;
        }
        public int Size
        {
            get { return this.m_nSize; }
        }
        int GetStringHash(string strKey)
        {
            return strKey.GetHashCode();
        }
        /// <summary>
        /// Adds each character and mixes it in with shift-add and xor steps, then applies three
        /// final shifts; int arithmetic wraps on overflow.
        /// </summary>
        int OneAtATimeHash(string strKey)
        {
            int nHash = 0;
            for (int i = 0; i < strKey.Length; ++i)
            {
                nHash += (int)strKey[i];
                nHash += (nHash << 10);
                nHash ^= (nHash >> 6);
            }
            nHash += (nHash << 3);
            nHash ^= (nHash >> 11);
            nHash += (nHash << 15);
            return nHash;
        }
        /// <summary>
        /// Uses one mixing formula at even character positions and another at odd ones in a 64-bit
        /// accumulator, then keeps only the low 32 bits.
        /// </summary>
        int ApHash(string strKey)
        {
            long nHash = 0;
            for (int i = 0; i < strKey.Length; ++i)
            {
                if ((i & 1) == 0)
                {
                    nHash ^= ((nHash << 7) ^ strKey[i] ^ (nHash >> 3));
                }
                else
                {
                    nHash ^= (~((nHash << 11) ^ strKey[i] ^ (nHash >> 5)));
                }
            }
            return (int)nHash;
        }
    }
}
