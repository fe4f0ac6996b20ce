using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace NntpApp.util {

    // This is to fix an erratic BinaryFormatter bug
    public class MySystemDrawingBinder : SerializationBinder {
        /// <summary>
        /// An assembly named System.Drawing, with or without version and key token, binds to the
        /// loaded System.Drawing assembly, whatever its version. Other names resolve as "type, assembly".
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) {
            if (new AssemblyName(assemblyName).Name.Equals("System.Drawing")) {
                Type typeToDeserialize = typeof(System.Drawing.Bitmap).Assembly.GetType(typeName);
                return typeToDeserialize;
            }
            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
        }
    }
}
