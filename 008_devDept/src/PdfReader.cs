using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RawGeometry;









