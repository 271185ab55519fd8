/*
 * Reads descriptive metadata from an assembly's attributes and version numbers from its name,
 * returning each as a string. The attribute getters share one pattern: scan all custom attributes
 * of the assembly, return the text of the first one whose runtime type matches exactly, and
 * otherwise return an empty string. The version getters read the components of the version in the
 * assembly name.
 */
using System;
using System.Reflection;

namespace Microsoft.UltraCam.Core.Managed
   {
   public class AssemblyInfoReader
      {
      #region Static members

      public static string GetAssemblyTitle(Assembly sourceAssembly)
         {
         // A missing title is not an error: the loop simply ends and the method falls through to
         // the empty string.
         foreach (Attribute attr in Attribute.GetCustomAttributes(sourceAssembly))
            {
            // The comparison is by exact type, so an attribute of a type derived from the title
            // attribute would not match.
            if (attr.GetType() == typeof(AssemblyTitleAttribute))
               {
               return ((AssemblyTitleAttribute)attr).Title;
               }
            }
         // An empty string rather than null lets callers display or concatenate the result without
         // a check.
         return "";
         }

      public static string GetAssemblyProduct(Assembly sourceAssembly)
         {
         foreach (Attribute attr in Attribute.GetCustomAttributes(sourceAssembly))
            {
            if (attr.GetType() == typeof(AssemblyProductAttribute))
               {
               return ((AssemblyProductAttribute)attr).Product;
               }
            }
         return "";
         }

      public static string GetAssemblyInformationalVersion(Assembly sourceAssembly)
         {
         foreach (Attribute attr in Attribute.GetCustomAttributes(sourceAssembly))
            {
            if (attr.GetType() == typeof(AssemblyInformationalVersionAttribute))
               {
               return ((AssemblyInformationalVersionAttribute)attr).InformationalVersion;
               }
            }
         return "";
         }

      public static string GetAssemblyFileVersion(Assembly sourceAssembly)
         {
         foreach (Attribute attr in Attribute.GetCustomAttributes(sourceAssembly))
            {
            // The file version text is returned as written in the attribute and is not parsed, so
            // it need not have four parts.
            if (attr.GetType() == typeof(AssemblyFileVersionAttribute))
               return ((AssemblyFileVersionAttribute)attr).Version;
            }
         return "";
         }

      public static string GetAssemblyDescription(Assembly sourceAssembly)
         {
         foreach (Attribute attr in Attribute.GetCustomAttributes(sourceAssembly))
            {
            if (attr.GetType() == typeof(AssemblyDescriptionAttribute))
               {
               return ((AssemblyDescriptionAttribute)attr).Description;
               }
            }
         return "";
         }

      public static string GetAssemblyCopyright(Assembly sourceAssembly)
         {
         foreach (Attribute attr in Attribute.GetCustomAttributes(sourceAssembly))
            {
            if (attr.GetType() == typeof(AssemblyCopyrightAttribute))
               {
               return ((AssemblyCopyrightAttribute)attr).Copyright;
               }
            }
         return "";
         }

      public static string GetAssemblyCompany(Assembly sourceAssembly)
         {
         foreach (Attribute attr in Attribute.GetCustomAttributes(sourceAssembly))
            {
            if (attr.GetType() == typeof(AssemblyCompanyAttribute))
               {
               return ((AssemblyCompanyAttribute)attr).Company;
               }
            }
         return "";
         }

      public static string GetAssemblyVersion(Assembly sourceAssembly)
         {
         return sourceAssembly.GetName().Version.Major +
            "." + sourceAssembly.GetName().Version.Minor +
            "." + sourceAssembly.GetName().Version.Build +
            "." + sourceAssembly.GetName().Version.Revision;
         }

      /// <summary>
      /// Each single-component getter returns one number as text, e.g. "3" for version 3.1.0.7.
      /// </summary>
      public static string GetAssemblyVersionMajor(Assembly sourceAssembly)
         {
         return sourceAssembly.GetName().Version.Major.ToString();
         }

      public static string GetAssemblyVersionMinor(Assembly sourceAssembly)
         {
         return sourceAssembly.GetName().Version.Minor.ToString();
         }

      public static string GetAssemblyVersionBuild(Assembly sourceAssembly)
         {
         return sourceAssembly.GetName().Version.Build.ToString();
         }

      public static string GetAssemblyVersionRevision(Assembly sourceAssembly)
         {
         return sourceAssembly.GetName().Version.Revision.ToString();
         }

      #endregion
      }
   }
