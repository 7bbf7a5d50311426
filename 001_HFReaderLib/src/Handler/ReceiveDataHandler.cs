/*
 * Turns raw reply frames from the reader, each a list of bytes, into tag records, and maps a reply
 * status byte to an integer result code. Both parsers read fields at fixed byte offsets in every
 * frame. They render UID and block bytes as hex through Converter.ByteArrayToHexString and then
 * strip its separating spaces. The manufacturer lookup works on the same eight UID bytes that the
 * tag-info parser pulls out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HF_ReaderLib.Entity;
using HF_ReaderLib.Tool;

namespace HF_ReaderLib.Handler
{
    /// <summary>
    /// 处理接收的数据条目
    /// </summary>
    static class ReceiveDataHandler
    {
        /// <summary>
        /// 根据接收的数据返回标签的UID,DSFID,厂家名称
        /// </summary>
        /// <param name="recUidList"></param>
        internal static List<TagInfoEntity> GetTagInfoListByRecvData(List<List<byte>> recUidList)
        {
            List<TagInfoEntity> taginfolist = new List<TagInfoEntity>();
            // Each frame yields one entry, in input order, and an empty input list gives an empty
            // result.
            foreach (List<byte> item in recUidList)
            {
                // Fields are read from fixed offsets: byte 4 is the antenna, byte 8 the DSFID and
                // bytes 9 to 16 the UID. A frame shorter than 9 bytes makes item[8] throw, while a
                // short UID range only gives fewer hex digits.
                taginfolist.Add(new TagInfoEntity()
                {
                    TagUID = Converter.ByteArrayToHexString(item.Skip(9).Take(8).ToArray()).Replace(" ", ""),
                    DSFID = item[8].ToString("X2"),
                    Manufacturer = GetByManufacturerName(item.Skip(9).Take(8).ToArray()),
                    AntennaID = item[4].ToString("X2")
                });
            }
            return taginfolist;
        }
        
        /// <summary>
        /// 根据接收的数据返回标签的块数据
        /// </summary>
        /// <param name="recUidList"></param>
        /// <param name="blockCount"></param>
        internal static List<TagBlockInfo> GetTagBlockInfoByRecvData(List<List<byte>> recUidList,int blockCount)
        {
            List<TagBlockInfo> tagblockinfolist = new List<TagBlockInfo>();
            foreach (List<byte> item in recUidList)
            {
                // The array is sized by the caller's blockCount, not by the frame length, so the
                // caller must know how many blocks the reply carries.
                string[] BlockData=new string[blockCount];
                TagBlockInfo TagBlockEntity = new TagBlockInfo()
                {
                    TagUID = Converter.ByteArrayToHexString(item.Skip(9).Take(8).ToArray()).Replace(" ", ""),
                    DSFID = item[8].ToString("X2"),
                    TR_Type = item[7].ToString("X2")
                };
                for (int i = 0; i < blockCount; i++)
                {
                    // Block i takes the four bytes starting at 17 + 4*i, so with blockCount 3 the
                    // blocks are bytes 17-20, 21-24 and 25-28. If the frame is too short,
                    // Skip/Take return fewer bytes, and the block string comes out short or empty
                    // instead of throwing.
                    BlockData[i] = Converter.ByteArrayToHexString(item.Skip(17 + 4 * i).Take(4).ToArray()).Replace(" ","");
                }
                TagBlockEntity.BlockData = BlockData;
                tagblockinfolist.Add(TagBlockEntity);
            }
            return tagblockinfolist;
        }

        /// <summary>
        /// 返回标签厂家名称
        /// </summary>
        /// <param name="uidBytes"></param>
        /// <returns></returns>
        static string GetByManufacturerName(byte[] uidBytes)
        {
            string result;
            // Only the second UID byte picks the vendor, compared as two uppercase hex digits, so
            // 0x1D becomes "1D". Any value not listed returns an empty string.
            switch (uidBytes[1].ToString("X2"))
            {
                case "04":
                    // For this vendor the fourth UID byte picks the variant: 0 and decimal 80 map
                    // to specific names, and every other value maps to the generic one.
                    if (uidBytes[3] == 0)
                    {
                        result = "NXP-SLI";
                    }
                    else
                    {
                        if (uidBytes[3] == 80)
                        {
                            result = "NXP-SLI-X";
                        }
                        else
                        {
                            result = "NXP";
                        }
                    }
                    break;
                case "07":
                    result = "TI";
                    break;
                case "33":
                    result = "AMIC";
                    break;
                case "1D":
                case "4B":
                    result = "复旦微电子";
                    break;
                default:
                    result = "";
                    break;
            }
            return result;
        }

        /// <summary>
        /// Maps a reply status byte to an int. 89 gives 0, the listed values give specific negative
        /// codes, and any other byte falls to -9, which several listed values also share.
        /// </summary>
        internal static int RecvStatus(byte status)
        {
            int result;
            switch (status)
            {
                case 88:
                    result = -7;
                    break;
                case 89:
                    result = 0;
                    break;
                case 144:
                    result = -2;
                    break;
                case 145:
                    result = -9;
                    break;
                case 146:
                    result = -9;
                    break;
                case 147:
                    result = -9;
                    break;
                case 148:
                    result = -3;
                    break;
                case 149:
                    result = -1;
                    break;
                case 150:
                    result = -9;
                    break;
                case 151:
                    result = -4;
                    break;
                case 152:
                    result = -5;
                    break;
                case 153:
                    result = -6;
                    break;
                default:
                    result = -9;
                    break;
            }
            return result;
        }
 
    }
}
