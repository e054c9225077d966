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
            var builder = new FlatBufferBuilder(1);
            var questIds = REQ_NEST_ROOM_LIST.CreateQUESTIDVector(builder, new[] { 1101, 1102, 1205 });
            var offset = REQ_NEST_ROOM_LIST.CreateREQ_NEST_ROOM_LIST(builder, builder.CreateString("player-guid-7"), questIds, 2);
            builder.Finish(offset.Value);

            var req = REQ_NEST_ROOM_LIST.GetRootAsREQ_NEST_ROOM_LIST(new ByteBuffer(builder.SizedByteArray()));

            Assert.Equal("player-guid-7", req.PLAYERGUID);
            Assert.Equal(3, req.QUESTIDLength);
            Assert.Equal(1205, req.GetQUESTID(2));
            Assert.Equal(2, req.NESTTYPE);
        }
    }
}
