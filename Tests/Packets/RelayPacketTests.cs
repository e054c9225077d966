/*
 * Builds relay request and reply tables with the generated FlatBuffers create methods and reads
 * them back from the finished bytes through the generated accessors. Strings and vectors are
 * created before the table that points to them, as FlatBuffers requires, and Finish marks the root
 * table.
 */
using FlatBuffers;
using PACKET;
using Xunit;

namespace Tests.Packets
{
    // The relay messages are FlatBuffers tables generated into PACKET/; these build them the way RelayClient does
    // and read them back through the generated accessors.
    public class RelayPacketTests
    {
        [Fact]
        public void NestRoomListRequestRoundTrips()
        {
            // The builder starts with an initial size of 1 and grows as needed.
            var builder = new FlatBufferBuilder(1);
            var questIds = REQ_NEST_ROOM_LIST.CreateQUESTIDVector(builder, new[] { 1101, 1102, 1205 });
            var offset = REQ_NEST_ROOM_LIST.CreateREQ_NEST_ROOM_LIST(builder, builder.CreateString("player-guid-7"), questIds, 2);
            builder.Finish(offset.Value);

            // SizedByteArray returns only the finished bytes, which the root accessor reads from a
            // fresh ByteBuffer.
            var req = REQ_NEST_ROOM_LIST.GetRootAsREQ_NEST_ROOM_LIST(new ByteBuffer(builder.SizedByteArray()));

            Assert.Equal("player-guid-7", req.PLAYERGUID);
            Assert.Equal(3, req.QUESTIDLength);
            // Index 2 is the third id of the vector.
            Assert.Equal(1205, req.GetQUESTID(2));
            Assert.Equal(2, req.NESTTYPE);
        }

        [Fact]
        public void RoomListReplyCarriesNestedRoomsAndDefaults()
        {
            var builder = new FlatBufferBuilder(1);
            var members = ROOM_DATA.CreateMEMBERLISTVector(builder, new[] { builder.CreateString("Aria"), builder.CreateString("Bram") });
            var open = ROOM_DATA.CreateROOM_DATA(builder, 3, 1101, builder.CreateString("Aria"), false, 1, false, 0, members);
            // default(VectorOffset) is offset 0, which the builder leaves out of the table, so
            // this room's member list reads back empty.
            var started = ROOM_DATA.CreateROOM_DATA(builder, 4, 1102, builder.CreateString("Cid"), true, 1, true, 0, default(VectorOffset));
            var rooms = RES_NEST_ROOM_LIST.CreateROOMDATASVector(builder, new[] { open, started });
            builder.Finish(RES_NEST_ROOM_LIST.CreateRES_NEST_ROOM_LIST(builder, 1, rooms).Value);

            var res = RES_NEST_ROOM_LIST.GetRootAsRES_NEST_ROOM_LIST(new ByteBuffer(builder.SizedByteArray()));

            Assert.Equal(2, res.ROOMDATASLength);
            // Rooms keep the order in which they were given to the vector.
            var first = res.GetROOMDATAS(0);
            Assert.Equal(1101, first.QUESTID);
            Assert.Equal("Bram", first.GetMEMBERLIST(1));
            Assert.False(first.PRIVATE);
            var second = res.GetROOMDATAS(1);
            Assert.True(second.PRIVATE && second.STARTED);
            Assert.Equal(0, second.MEMBERLISTLength);
            Assert.Equal(0, second.ERRORCODE);
        }
    }
}
