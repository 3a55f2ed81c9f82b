/*
 * Builds types at runtime with Reflection.Emit. One in-memory dynamic assembly and module are held
 * in static fields, together with a cache of type builders keyed by name. Properties are added as
 * a private backing field with public get and set methods emitted in IL. GenerateAssemblyAndModule
 * has to run before modBuilder is passed to CreateType. Properties only take effect if
 * CreateProperty is called before the builder's own CreateType, because afterwards it does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using DeliveryMaster.DataModel;

namespace DeliveryMaster.Controls
{
    public class DynamicType
    {
        /// <summary>
        /// Created with Run access, so the assembly can be executed in memory but not saved.
        /// </summary>
        public static AssemblyBuilder asmBuilder;
        public static ModuleBuilder modBuilder;

        /// <summary>
        /// Filled lazily. A repeated name gets the same builder back instead of a second type
        /// definition, and a cached builder is returned even when a different module is passed in.
        /// </summary>
        private static Dictionary<string, TypeBuilder> types;

        public static void GenerateAssemblyAndModule()
        {
            if (asmBuilder == null)
            {
                AssemblyName asmName = new AssemblyName();
                asmName.Name = "DeliveryMaster.Dynamic";
                asmBuilder = Thread.GetDomain().DefineDynamicAssembly(asmName, AssemblyBuilderAccess.Run);
                modBuilder = asmBuilder.DefineDynamicModule(asmBuilder.FullName, false);
            }
        }

        public static TypeBuilder CreateType(ModuleBuilder modBuilder, string typeName)
        {
            if (types == null)
            {
                types = new Dictionary<string, TypeBuilder>();
            }

            TypeBuilder typeBuilder = null;

            if (!types.ContainsKey(typeName))
            {
                typeBuilder = modBuilder.DefineType
                (
                    typeName,
                    TypeAttributes.Public |
                     TypeAttributes.Class |
                     TypeAttributes.AutoClass |
                     TypeAttributes.AnsiClass |
                     TypeAttributes.BeforeFieldInit |
                     TypeAttributes.AutoLayout,
                    typeof(object));

                types.Add(typeName, typeBuilder);
            }
            else
            {
                typeBuilder = types[typeName];
            }

            return typeBuilder;
        }

        public static void CreateProperty(TypeBuilder t, string name, Type typ)
        {
            // A created type can take no more members, so once a name has been built, later calls
            // add nothing, even for new property names.
            if (!t.IsCreated())
            {
                // The backing field is the lowercased name after an underscore, for example "City"
                // becomes "_city".
                string fieldName = "_" + name.ToLower();

                FieldBuilder field = t.DefineField(fieldName, typ, FieldAttributes.Private);

                PropertyBuilder propertyBuilder = t.DefineProperty(name, PropertyAttributes.HasDefault, typ, null);

                MethodAttributes getSetAttr =
                    MethodAttributes.Public |
                    MethodAttributes.Family |
                    MethodAttributes.SpecialName |
                    MethodAttributes.HideBySig |
                    MethodAttributes.FamANDAssem;

                MethodBuilder getMethod = t.DefineMethod("get_" + name, getSetAttr, typ, Type.EmptyTypes);

                ILGenerator getpIl = getMethod.GetILGenerator();

                // Getter body: push this, read the backing field, return it.
                getpIl.Emit(OpCodes.Ldarg_0);
                getpIl.Emit(OpCodes.Ldfld, field);
                getpIl.Emit(OpCodes.Ret);

                MethodBuilder setMethod = t.DefineMethod("set_" + name, getSetAttr, null, new Type[] { typ });

                ILGenerator setpIl = setMethod.GetILGenerator();

                // Setter body: push this and the incoming value, then store the value in the
                // backing field.
                setpIl.Emit(OpCodes.Ldarg_0);
                setpIl.Emit(OpCodes.Ldarg_1);
                setpIl.Emit(OpCodes.Stfld, field);
                setpIl.Emit(OpCodes.Ret);

                propertyBuilder.SetGetMethod(getMethod);
                propertyBuilder.SetSetMethod(setMethod);
            }
        }
    }
}
