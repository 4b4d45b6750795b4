using System;
using System.ComponentModel;
using System.Reflection;

namespace JsonFx
{
	/// <summary>
	/// Used for gathering information about the JsonFx.Json assembly.
	/// 
	/// Based on:
	/// http://msdn.microsoft.com/en-us/library/aa338307(VS.71).aspx
	/// http://www.codeproject.com/KB/dotnet/Assembly_Information.aspx
	/// </summary>
	public sealed class About
	{
		#region Init

		/// <summary>
		/// Built once when the class is initialized; it describes the assembly that About is
		/// compiled into.
		/// </summary>
		public static readonly About Fx = new About(typeof(About).Assembly);

		public About(Assembly assembly)
		{
			AssemblyName name = assembly.GetName();
			this.FullName	= assembly.FullName;
			// Version and Name come from the parsed AssemblyName, while FullName is the assembly's
			// complete display string, which also carries culture and public key token.
			this.Version	= name.Version;
			this.Name		= name.Name;

			AssemblyCopyrightAttribute copyright =
				Attribute.GetCustomAttribute(assembly, typeof(AssemblyCopyrightAttribute))
					as AssemblyCopyrightAttribute;
			// This field, like the four below, is set to String.Empty when the assembly lacks the
			// attribute, rather than being left null.
			this.Copyright	= (copyright != null) ? copyright.Copyright : String.Empty;

			AssemblyDescriptionAttribute description =
				Attribute.GetCustomAttribute(assembly, typeof(AssemblyDescriptionAttribute))
					as AssemblyDescriptionAttribute;
			this.Description = (description != null) ? description.Description : String.Empty;

			AssemblyTitleAttribute title =
				Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute))
					as AssemblyTitleAttribute;
			this.Title = (title != null) ? title.Title : String.Empty;

			AssemblyCompanyAttribute company =
				Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute))
					as AssemblyCompanyAttribute;
			this.Company = (company != null) ? company.Company : String.Empty;

			AssemblyConfigurationAttribute config =
				Attribute.GetCustomAttribute(assembly, typeof(AssemblyConfigurationAttribute))
					as AssemblyConfigurationAttribute;
			this.Configuration = (config != null) ? config.Configuration : String.Empty;
		}

		#endregion Init

		public readonly Version Version;
		public readonly string FullName;
		public readonly string Name;
		public readonly string Configuration;
		public readonly string Copyright;
		public readonly string Title;
		public readonly string Description;
		public readonly string Company;
	}
}
