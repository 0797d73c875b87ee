internal delegate void EntityDrawCallback(devDept.Eyeshot.DrawParams data, devDept.Eyeshot.Entities.Entity entity, bool selected, devDept.Eyeshot.Environment.GfxAttributesWire attributes);
