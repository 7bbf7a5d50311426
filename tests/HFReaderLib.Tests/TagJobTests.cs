/*
 * Runs each tag command of HF_readerlib against the Rig's reader, once for every link that
 * Rig.Links yields, and checks both the return code and what the tags hold afterwards. Every test
 * builds a fresh Rig from one or two tag specs, drives the reader, and reads blocks back either
 * through the library or through rig.Read. A return of 0 is success. The tests also pin the
 * negative codes given for malformed input (-1), for locked items (-4), for a wrong or bypassed
 * password (-6) and for several ready tags (-9).
 */
using HF_ReaderLib;
using HF_ReaderLib.Entity;
using static HFReaderLib.Tests.Rig;

namespace HFReaderLib.Tests
{
    /// <summary>
    /// The tag jobs through HF_readerlib against the stand-in reader, on both links.
    /// </summary>
    public class TagJobTests
    {
        /// <summary>
        /// Each array holds one block's four data bytes as hex strings. Data1 and Data2 differ, so
        /// two written blocks can be told apart on read back.
        /// </summary>
        private static readonly string[] Data1 = { "A1", "A2", "A3", "A4" };
        private static readonly string[] Data2 = { "B1", "B2", "B3", "B4" };

        /// <summary>
        /// MemberData supplies each link name. Each run disposes its own Rig, so no tag state
        /// carries over from one link to the next.
        /// </summary>
        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void Inventory_lists_the_tags_in_the_field(string link)
        {
            using Rig rig = new Rig(link, Tag1, Tag2);
            // The ref-list overload fills these four lists in parallel, one entry per tag in the
            // same order, so index 0 of each list belongs to Uid1.
            List<string> uids = null, dsfids = null, makers = null, antennas = null;
            Assert.Equal(0, rig.Reader.Inventory(3000, 0xFF, ref uids, ref dsfids, ref makers, ref antennas));
            Assert.Equal(new[] { Uid1, Uid2 }, uids);
            // Tag1 answers on antenna 01 and Tag2 on antenna 02, which is why the single-antenna
            // inventory below finds only Uid2 on antenna 2.
            Assert.Equal(new[] { "01", "02" }, antennas);
            Assert.Equal(new[] { "NXP-SLI-X", "NXP-SLI-X" }, makers);

            // One antenna sees only its own tag.
            Assert.Equal(0, rig.Reader.Inventory(2, out List<TagInfoEntity> onTwo));
            // Assert.Single both checks that exactly one tag answered and returns it.
            Assert.Equal(Uid2, Assert.Single(onTwo).TagUID);
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void Inventory_AFI_lists_only_tags_of_that_family(string link)
        {
            using Rig rig = new Rig(link, Tag1, Tag2);
            // Only Tag1 carries AFI 07, as GetBySystemInfo reports further down, so filtering on
            // "07" leaves one tag.
            Assert.Equal(0, rig.Reader.Inventory_AFI("07", out List<TagInfoEntity> tags));
            Assert.Equal(Uid1, Assert.Single(tags).TagUID);
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void InventoryMultipleBlocks_returns_each_tags_blocks(string link)
        {
            using Rig rig = new Rig(link, Tag1, Tag2);
            // Reads two blocks starting at block 0 from every tag in the field, giving one
            // TagBlockInfo per tag in inventory order.
            Assert.Equal(0, rig.Reader.InventoryMultipleBlocks(0, 2, out List<TagBlockInfo> tags));
            Assert.Equal(2, tags.Count);
            Assert.Equal(Uid1, tags[0].TagUID);
            // Inventory block data has no lock byte: each entry is four data bytes written as
            // eight hex digits. Block 1 of Tag1 is blank.
            Assert.Equal(new[] { "31323334", "00000000" }, tags[0].BlockData);
            Assert.Equal("01", tags[0].TR_Type);
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void WriteMultBlock_is_read_back_by_ReadMultBlock(string link)
        {
            using Rig rig = new Rig(link, Tag1);
            HF_readerlib r = rig.Reader;
            // Concat gives eight strings, four for each block, and these go to blocks 2 and 3.
            Assert.Equal(0, r.WriteMultBlock(Uid1, 2, 2, Data1.Concat(Data2).ToArray()));
            // Each block reads back as its lock byte and its four data bytes.
            Assert.Equal(new[] { "00A1A2A3A4", "00B1B2B3B4" }, rig.Read(Uid1, 2, 2));

            // The UID-less overload writes to the single tag in the field. It succeeds here
            // because the rig holds only Tag1; with two ready tags the same call gives -9.
            Assert.Equal(0, r.WriteMultBlock(5, 1, Data2));
            string[] data = null;
            // ReadMultBlock assigns a new array to data, so data may start as null.
            Assert.Equal(0, r.ReadMultBlock(5, 1, ref data));
            Assert.Equal("00B1B2B3B4", Assert.Single(data));

            // Four entries a block, or nothing is sent.
            Assert.Equal(-1, r.WriteMultBlock(Uid1, 2, 2, Data1));
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void ReadMultBlock_cuts_blocks_by_the_block_size_the_reader_reports(string link)
        {
            using Rig rig = new Rig(link, Uid1 + ":bsize=8:b0=0102030405060708:b1=1112131415161718");
            // With an eight-byte block size, each entry is the lock byte 00 followed by sixteen
            // hex digits. The library cuts the reply by the size the reader reports, not by a
            // fixed four bytes.
            Assert.Equal(new[] { "000102030405060708", "001112131415161718" }, rig.Read(Uid1, 0, 2));
            string[] data = null;
            Assert.Equal(0, rig.Reader.ReadMultBlock(1, 1, ref data));
            Assert.Equal("001112131415161718", Assert.Single(data));
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void LockBlock_shows_in_the_security_status_and_refuses_writes(string link)
        {
            using Rig rig = new Rig(link, Tag1);
            HF_readerlib r = rig.Reader;
            // Block 1 is locked by UID and block 3 through the UID-less overload. The status read
            // below shows 01 for exactly those two blocks.
            Assert.Equal(0, r.LockBlock(Uid1, 1, 1));
            Assert.Equal(0, r.LockBlock(3, 1));

            string[] status = null;
            Assert.Equal(0, r.GetMultBlockSecurityStatus(Uid1, 0, 4, ref status));
            Assert.Equal(new[] { "00", "01", "00", "01" }, status);
            // Without a UID the status read covers blocks 0 and 1 of the single tag. It reuses
            // status, and the old array is replaced.
            Assert.Equal(0, r.GetMultBlockSecurityStatus(0, 2, ref status));
            Assert.Equal(new[] { "00", "01" }, status);

            // Writing a locked block, or locking it again, gives -4. Block 1 still reads back as
            // lock byte 01 followed by zero data.
            Assert.Equal(-4, r.WriteMultBlock(Uid1, 1, 1, Data1));
            Assert.Equal(-4, r.LockBlock(Uid1, 1, 1));
            Assert.Equal(new[] { "0100000000" }, rig.Read(Uid1, 1, 1));
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void StayQuiet_SelectionByUid_and_ResetToReady_steer_which_tag_answers(string link)
        {
            using Rig rig = new Rig(link, Tag1, Tag2);
            HF_readerlib r = rig.Reader;
            // StayQuiet silences Uid2, so an inventory sees only Uid1 until ResetToReady(Uid2)
            // brings it back.
            Assert.Equal(0, r.StayQuiet(Uid2));
            Assert.Equal(0, r.Inventory(0, out List<TagInfoEntity> tags));
            Assert.Equal(Uid1, Assert.Single(tags).TagUID);
            Assert.Equal(0, r.ResetToReady(Uid2));
            Assert.Equal(0, r.Inventory(0, out tags));
            Assert.Equal(2, tags.Count);

            // Two ready tags: a command without a UID reaches none (several tags, -9).
            Assert.Equal(-9, r.WriteMultBlock(0, 1, Data1));
            // Once Uid2 is selected, the UID-less write reaches it alone, and block 0 of Uid1
            // keeps its old content.
            Assert.Equal(0, r.SelectionByUid(Uid2));
            Assert.Equal(0, r.WriteMultBlock(0, 1, Data1));
            Assert.Equal(new[] { "00A1A2A3A4" }, rig.Read(Uid2, 0, 1));
            Assert.Equal(new[] { "0031323334" }, rig.Read(Uid1, 0, 1));
            // ResetToReady without a UID returns the selected tag to ready. The UID-less write
            // then meets two tags again and gets -9.
            Assert.Equal(0, r.ResetToReady());
            Assert.Equal(-9, r.WriteMultBlock(0, 1, Data1));
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void GetBySystemInfo_reports_the_tag(string link)
        {
            using Rig rig = new Rig(link, Tag1);
            // The out overload fills a TagSystemInfo. The ref overload below fills six strings,
            // including the IC reference that the entity checks above leave out.
            Assert.Equal(0, rig.Reader.GetBySystemInfo(Uid1, out TagSystemInfo info));
            Assert.Equal(Uid1, info.TagUID);
            Assert.Equal("07", info.AFI);
            Assert.Equal("00", info.DSFID);
            Assert.Equal("1B", info.MEM_N);
            Assert.Equal("03", info.MEM_Size);

            string uid = "", dsfid = "", afi = "", memN = "", memSize = "", icRef = "";
            Assert.Equal(0, rig.Reader.GetBySystemInfo(ref uid, ref dsfid, ref afi, ref memN, ref memSize, ref icRef));
            Assert.Equal(Uid1, uid);
            Assert.Equal("01", icRef);
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void AFI_and_DSFID_are_written_then_locked(string link)
        {
            using Rig rig = new Rig(link, Tag1);
            HF_readerlib r = rig.Reader;
            // Each field is written first by UID and then without one. The later UID-less values,
            // A6 and 12, are the ones the final read shows.
            Assert.Equal(0, r.WritebyAFI(Uid1, "A5"));
            Assert.Equal(0, r.WritebyAFI("A6"));
            Assert.Equal(0, r.WritebyDSFID(Uid1, "11"));
            Assert.Equal(0, r.WritebyDSFID("12"));
            // After AFI and DSFID are locked, each write or lock tried below gets -4, whether or
            // not it passes a UID.
            Assert.Equal(0, r.LockByAFI());
            Assert.Equal(0, r.LockByDSFID(Uid1));

            Assert.Equal(-4, r.WritebyAFI(Uid1, "01"));
            Assert.Equal(-4, r.LockByAFI(Uid1));
            Assert.Equal(-4, r.WritebyDSFID("01"));
            Assert.Equal(-4, r.LockByDSFID());
            Assert.Equal(0, r.GetBySystemInfo(out TagSystemInfo info));
            Assert.Equal("A6", info.AFI);
            Assert.Equal("12", info.DSFID);
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void AFI_with_password_takes_only_the_right_password(string link)
        {
            using Rig rig = new Rig(link, Tag1 + ":pwd=11223344");
            HF_readerlib r = rig.Reader;
            Assert.Equal(-6, r.WriteAFIByPassWord(Uid1, "33", "00000000"));
            Assert.Equal(0, r.WriteAFIByPassWord(Uid1, "33", "11223344"));
            Assert.Equal(-6, r.LockAFIByPassWord(Uid1, "00000000"));
            Assert.Equal(0, r.LockAFIByPassWord(Uid1, "11223344"));
            // Once locked, even the right password gets -4, and the AFI stays 33.
            Assert.Equal(-4, r.WriteAFIByPassWord(Uid1, "34", "11223344"));
            Assert.Equal(0, r.GetBySystemInfo(Uid1, out TagSystemInfo info));
            Assert.Equal("33", info.AFI);
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void EAS_is_set_reset_locked_and_alarmed(string link)
        {
            using Rig rig = new Rig(link, Tag1);
            HF_readerlib r = rig.Reader;
            Assert.Equal(0, r.SetEAS(Uid1));
            Assert.Equal(0, r.AlarmEAS(Uid1));
            // Clears EAS on the single tag. After that the plain AlarmEAS returns -1, while the
            // overload with an out status returns 0 and reports ResetEAS.
            Assert.Equal(0, r.ReSetEAS());
            Assert.Equal(-1, r.AlarmEAS());
            Assert.Equal(0, r.AlarmEAS(out EASStatus status));
            Assert.Equal(EASStatus.ResetEAS, status);
            Assert.Equal(0, r.SetEAS());
            Assert.Equal(0, r.ReSetEAS(Uid1));
            // After LockByEAS, alarming, setting and locking EAS again each get -4.
            Assert.Equal(0, r.LockByEAS(Uid1));

            Assert.Equal(-4, r.AlarmEAS(Uid1));
            Assert.Equal(-4, r.SetEAS(Uid1));
            Assert.Equal(-4, r.LockByEAS());
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void EAS_with_password_takes_only_the_right_password(string link)
        {
            using Rig rig = new Rig(link, Tag1 + ":pwd=11223344");
            HF_readerlib r = rig.Reader;
            Assert.Equal(-6, r.SetEASByPassWord(Uid1, "00000000"));
            Assert.Equal(0, r.SetEASByPassWord(Uid1, "11223344"));
            // The alarm with a UID reports SetEAS, which confirms the set made with the password.
            Assert.Equal(0, r.AlarmEAS(Uid1, out EASStatus status));
            Assert.Equal(EASStatus.SetEAS, status);
            Assert.Equal(-6, r.ReSetEASByPassWord(Uid1, "00000000"));
            Assert.Equal(0, r.ReSetEASByPassWord(Uid1, "11223344"));
            Assert.Equal(-6, r.LockEASByPassWord(Uid1, "00000000"));
            Assert.Equal(0, r.LockEASByPassWord(Uid1, "11223344"));
            Assert.Equal(-4, r.SetEASByPassWord(Uid1, "11223344"));
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void Passwords_are_written_protect_EAS_and_AFI_and_lock(string link)
        {
            using Rig rig = new Rig(link, Tag1);
            HF_readerlib r = rig.Reader;
            // Write_Password takes the current password and then the new one. The first call gives
            // a wrong current password and gets -6; the second makes CAFEBABE the password.
            Assert.Equal(-6, r.Write_Password(Uid1, PDType.EASOrAFI, "11111111", "CAFEBABE"));
            Assert.Equal(0, r.Write_Password(Uid1, PDType.EASOrAFI, "00000000", "CAFEBABE"));

            Assert.Equal(-6, r.Password_ProtectAFI(Uid1, "00000000"));
            // Once AFI is password-protected, the plain WritebyAFI gets -6 and only
            // WriteAFIByPassWord with CAFEBABE succeeds. EAS follows the same pattern after
            // Password_ProtectEAS.
            Assert.Equal(0, r.Password_ProtectAFI(Uid1, "CAFEBABE"));
            Assert.Equal(-6, r.WritebyAFI(Uid1, "09"));
            Assert.Equal(0, r.WriteAFIByPassWord(Uid1, "09", "CAFEBABE"));
            Assert.Equal(0, r.Password_ProtectEAS(Uid1, "CAFEBABE"));
            Assert.Equal(-6, r.SetEAS(Uid1));
            Assert.Equal(0, r.SetEASByPassWord(Uid1, "CAFEBABE"));

            Assert.Equal(-6, r.Lock_Password(Uid1, "00000000"));
            Assert.Equal(0, r.Lock_Password(Uid1, "CAFEBABE"));
            // After Lock_Password, writing a password gets -4, here called with a raw type byte
            // instead of a PDType.
            Assert.Equal(-4, r.Write_Password(Uid1, (byte)0x10, "CAFEBABE", "00000000"));
            // Passwords are four bytes, eight hex digits, or nothing is sent.
            Assert.Equal(-1, r.Write_Password(Uid1, PDType.Read, "0000", "00000000"));
        }
    }
}
