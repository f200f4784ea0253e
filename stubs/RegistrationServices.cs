// Stand-in for the Windows host's COM registration (System.Runtime.InteropServices.RegistrationServices),
// which Mono does not implement. Compiled in only when not building on Windows; it writes the
// InprocServer32 keys into the registry that Mono keeps.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace RegisterNetDll
{
	public class RegistrationServices
	{
		/// <summary>
		/// Registers every COM-visible creatable class; false when there is none.
		/// </summary>
		public bool RegisterAssembly(Assembly pAssembly, AssemblyRegistrationFlags regflags)
		{
			bool bResult = false;
			foreach(Type pType in pAssembly.GetExportedTypes())
			{
				if(!pType.IsClass || pType.IsAbstract || pType.GetConstructor(Type.EmptyTypes) == null)
					continue;
				ComVisibleAttribute pVisible = (ComVisibleAttribute)Attribute.GetCustomAttribute(pType, typeof(ComVisibleAttribute), false);
				if(pVisible == null)
					pVisible = (ComVisibleAttribute)Attribute.GetCustomAttribute(pAssembly, typeof(ComVisibleAttribute));
				if(pVisible != null && !pVisible.Value)
					continue;

				Guid pGuid = Marshal.GenerateGuidForType(pType);
				// Mono gives every class without [Guid] the empty guid; a name-based one keeps them apart.
				if(pGuid == Guid.Empty)
					pGuid = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(pType.AssemblyQualifiedName)));
				string szKey = "CLSID\\{" + pGuid.ToString().ToUpper() + "}\\InprocServer32";
				using(RegistryKey pKey = Registry.ClassesRoot.CreateSubKey(szKey))
				{
					pKey.SetValue("", "mscoree.dll");
					pKey.SetValue("Class", pType.FullName);
					pKey.SetValue("Assembly", pAssembly.FullName);
					if((regflags & AssemblyRegistrationFlags.SetCodeBase) != 0)
						pKey.SetValue("CodeBase", pAssembly.CodeBase);
				}
				bResult = true;
			}
			return bResult;
		}
	}
}
