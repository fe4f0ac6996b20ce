using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace NntpApp.util {

    // This is to fix an erratic BinaryFormatter bug
    public class MySystemDrawingBinder : SerializationBinder {
        /// <summary>
        /// Any assembly name exactly equal to "System.Drawing" binds to the loaded System.Drawing
        /// assembly, whatever its version. Other names resolve as "type, assembly".
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName) {
            if (assemblyName.Equals("System.Drawing")) {
                Type typeToDeserialize = typeof(System.Drawing.Bitmap).Assembly.GetType(typeName);
                return typeToDeserialize;
            }
            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
        }
    }
}
