/*
 * Serializes a MsgGameData with protobuf-net's own serializer and reads it back through the game's
 * Serializer, checking the version and fields from each of the five lists, so both sides must
 * agree on field numbers and enum values.
 */
using System.Collections.Generic;
using System.IO;
using Protocol;
using Xunit;

public class ProtocolTests
{
	[Fact]
	public void GameDataWrittenWithProtobufReadsBackThroughSerializer()
	{
		var data = new MsgGameData { version = 3 };
		data.uids.Add(new MsgUid { uid = 7, str_uid = "setting_gold" });
		data.settings.Add(new MsgSetting { uid = 7, type = MsgSetting.DataType.Int, v_int = 250 });
		data.stages.Add(new MsgStage { uid = 1, speed = 1.5f, minJumpHeight = 2f, maxJumpHeight = 4f });
		data.shopCostume.Add(new MsgShopCostume { uid = 11, name = "Blue", nameKo = "Blue", priceType = PriceType.P_Gold, price = 900 });
		data.cashItem.Add(new MsgCashItem { uid = 21, name = "Gems", nameKo = "Gems", appStoreId = "gem_10" });

		var ms = new MemoryStream();
		ProtoBuf.Serializer.Serialize(ms, data);
		// ms.ToArray copies the written bytes into a new stream at position zero; reading ms
		// itself would start where writing ended.
		var read = new Serializer().Deserialize(new MemoryStream(ms.ToArray()), null, typeof(MsgGameData)) as MsgGameData;

		Assert.Equal(3u, read.version);
		Assert.Equal("setting_gold", read.uids[0].str_uid);
		Assert.Equal(250, read.settings[0].v_int);
		Assert.Equal(MsgSetting.DataType.Int, read.settings[0].type);
		Assert.Equal(1.5f, read.stages[0].speed);
		Assert.Equal(4f, read.stages[0].maxJumpHeight);
		Assert.Equal(PriceType.P_Gold, read.shopCostume[0].priceType);
		Assert.Equal(900u, read.shopCostume[0].price);
		Assert.Equal("gem_10", read.cashItem[0].appStoreId);
	}
}
