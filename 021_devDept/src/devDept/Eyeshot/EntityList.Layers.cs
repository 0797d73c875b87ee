using System.Drawing;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
	public partial class EntityList
	{
		/// <summary>
		/// Adds the entity on the named layer.
		/// </summary>
		public void Add(Entity entity, string layerName)
		{
			entity.LayerName = layerName;
			Add(entity);
		}

		/// <summary>
		/// Adds the entity on the named layer, with its own color.
		/// </summary>
		public void Add(Entity entity, string layerName, Color color)
		{
			entity.Color = color;
			entity.ColorMethod = colorMethodType.byEntity;
			Add(entity, layerName);
		}

		/// <summary>
		/// Adds the entity with its own color, on the layer it names.
		/// </summary>
		public void Add(Entity entity, Color color)
		{
			entity.Color = color;
			entity.ColorMethod = colorMethodType.byEntity;
			Add(entity);
		}
	}
}
