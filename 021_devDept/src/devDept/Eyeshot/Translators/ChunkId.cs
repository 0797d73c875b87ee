namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Ids of the chunks of a 3DS file that <see cref="Read3DS"/> reads; every other chunk is skipped.
	/// </summary>
	internal enum ChunkId : ushort
	{
		// colours and percentages
		COLOR_FLOAT = 0x0010,
		RGB_COLOR = 0x0011,
		INT_PERCENTAGE = 0x0030,
		FLOAT_PERCENTAGE = 0x0031,

		// main and editor chunks
		MAIN_3DS = 0x4D4D,
		EDIT_3DS = 0x3D3D,
		NAMED_OBJECT = 0x4000,
		N_TRI_OBJECT = 0x4100,
		N_TRI_MESH = 0x4110,
		FACE_LIST = 0x4120,
		MSH_MAT_GROUP = 0x4130,
		MAPPING_COORD_LIST = 0x4140,
		LOCAL_COORD_SYSTEM = 0x4160,
		MSH_BOXMAP = 0x4190,

		// materials
		EDIT_MATERIAL = 0xAFFF,
		MAT_NAME = 0xA000,
		MAT_AMBIENT = 0xA010,
		MAT_DIFFUSE = 0xA020,
		MAT_SPECULAR = 0xA030,
		MAT_SHININESS = 0xA040,
		MAT_ALPHA = 0xA050,
		MAT_SHADING = 0xA100,
		MAT_TEXMAP = 0xA200,

		// keyframer
		KEYF_3DS = 0xB000,
		KEYF_OBJDES = 0xB002,
		MESH_NAME = 0xB010,
		INSTANCE_NAME = 0xB011,
		EDITKEY_PIVOT = 0xB013,
		KEYFRAME_MORPH_SMOOTH = 0xB015,
		EDITKEY_POS_TRACK = 0xB020,
		EDITKEY_ROT_TRACK = 0xB021,
		EDITKEY_SCL_TRACK = 0xB022,
		EDITKEY_HIERARCHYPOS = 0xB030,

		// a node name chunk read as the name alone; the reader skips what follows the name
		MESH_NAME_2 = 0xB00F
	}
}
