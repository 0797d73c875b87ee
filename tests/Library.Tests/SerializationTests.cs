using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.IO;
using devDept.Eyeshot;
using devDept.Eyeshot.Converters;
using devDept.Geometry;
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

		[Fact]
		public void RotateSettingsKeepSpeedAndKeysStepThroughTheirConverter()
		{
			// Speed and KeysStep are both doubles, so a swap would build but exchange them.
			var converter = new RotateConverter();
			var rotate = new RotateSettings(new MouseButton(mouseButtonsZPR.Left, modifierKeys.None), 5, true, 2, default(rotationType), default(rotationCenterType), Point3D.Origin, false);
			var code = (InstanceDescriptor)converter.ConvertTo(null, null, rotate, typeof(InstanceDescriptor));
			var built = (RotateSettings)code.Invoke();
			Assert.Equal(2, built.Speed);
			Assert.Equal(5, built.KeysStep);

			var values = new Hashtable { { "MouseButton", rotate.MouseButton }, { "Speed", 2.0 }, { "Enabled", true }, { "KeysStep", 5.0 },
				{ "RotationMode", rotate.RotationMode }, { "RotationCenter", rotate.RotationCenter }, { "Center", Point3D.Origin }, { "ShowCenter", false } };
			var created = (RotateSettings)converter.CreateInstance(null, values);
			Assert.Equal(2, created.Speed);
			Assert.Equal(5, created.KeysStep);
		}

		[Fact]
		public void OriginSymbolRebuildsThroughItsConverters()
		{
			// The descriptor must name the OriginSymbol constructor with its arguments in order.
			var symbol = new OriginSymbol(40, default(originSymbolStyleType), null, System.Drawing.Color.Red, System.Drawing.Color.Green,
				System.Drawing.Color.Blue, System.Drawing.Color.Black, "X", "Y", "Z", "W", true, null, true);
			var converters = new System.ComponentModel.TypeConverter[] { new devDept.Eyeshot.Control.Converters.OriginSymbolConverter(), new OriginSymbolConverter() };
			foreach (var converter in converters)
			{
				var code = (InstanceDescriptor)converter.ConvertTo(null, null, symbol, typeof(InstanceDescriptor));
				var built = (OriginSymbol)code.Invoke();
				Assert.Equal(40, built.Size);
				Assert.Equal(System.Drawing.Color.Red, built.LabelFillColor);
				Assert.Equal(System.Drawing.Color.Black, built.ZAxisLabelTextColor);
				Assert.Equal("Z", built.ZText);
				Assert.Equal("W", built.JustifyText);
				Assert.True(built.Visible);
				Assert.True(built.Lighting);
			}
		}
	}
}
