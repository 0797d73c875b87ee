using System.IO;
using devDept.Eyeshot;
using devDept.Serialization;
using ProtoBuf.Meta;
using Xunit;

namespace Library.Tests
{
	public class SerializationTests
	{
		[Fact]
		public void LayerRoundTripsThroughItsSurrogate()
		{
			// The layer is written as its surrogate, as the file serializers set it up.
			RuntimeTypeModel model = RuntimeTypeModel.Create();
			model.AutoAddMissingTypes = false;
			model.Add(typeof(Layer), false).SetSurrogate(typeof(LayerSurrogate));
			MetaType surrogate = model.Add(typeof(LayerSurrogate), false).Add(1, "Name").Add(2, "Visible").Add(3, "Locked").Add(4, "LineWeight").Add(5, "LineTypeName").Add(6, "MaterialName");
			surrogate.UseConstructor = false;

			Layer layer = new Layer("Walls") { Visible = false, Locked = true, LineWeight = 0.5f, LineTypeName = "Dashed", MaterialName = "Brick" };
			MemoryStream stream = new MemoryStream();
			model.Serialize(stream, layer);
			stream.Position = 0;
			Layer read = (Layer)model.Deserialize(stream, null, typeof(Layer));

			Assert.NotSame(layer, read);
			Assert.Equal("Walls", read.Name);
			Assert.False(read.Visible);
			Assert.True(read.Locked);
			Assert.Equal(0.5f, read.LineWeight);
			Assert.Equal("Dashed", read.LineTypeName);
			Assert.Equal("Brick", read.MaterialName);
		}
	}
}
