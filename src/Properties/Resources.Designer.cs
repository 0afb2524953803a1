using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Diagnostics;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

namespace MelroLia.Properties
{
	[DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class Resources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal static Bitmap Exit_Def
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Exit_Def", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Exit_Enter
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Exit_Enter", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Exit_MDown
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Exit_MDown", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Facebook_Def
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Facebook_Def", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Facebook_Enter
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Facebook_Enter", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Facebook_MDown
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Facebook_MDown", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Icon Solvolia
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Solvolia", Resources.resourceCulture);
				return (Icon)obj;
			}
		}

		internal static Bitmap SolvoliaSecurity_Logo
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("SolvoliaSecurity_Logo", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Home_Def
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Home_Def", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Home_Enter
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Home_Enter", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Home_MDown
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Home_MDown", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Launcher_Background
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Launcher_Background", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Login_Container
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Login_Container", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Login_Def
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Login_Def", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Login_Disabled
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Login_Disabled", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Login_Enter
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Login_Enter", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Login_MDown
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Login_MDown", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Options_Def
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Options_Def", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Options_Disabled
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Options_Disabled", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Options_Enter
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Options_Enter", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Options_MDown
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Options_MDown", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Password
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Password", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Repatch_Def
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Repatch_Def", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Repatch_Disabled
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Repatch_Disabled", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Repatch_Enter
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Repatch_Enter", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Repatch_MDown
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Repatch_MDown", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Username
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Username", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Vote_Def
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Vote_Def", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Vote_Enter
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Vote_Enter", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		internal static Bitmap Vote_MDown
		{
			get
			{
				object obj = Resources.ResourceManager.GetObject("Vote_MDown", Resources.resourceCulture);
				return (Bitmap)obj;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				bool flag = object.ReferenceEquals(Resources.resourceMan, null);
				if (flag)
				{
					ResourceManager resourceManager = new ResourceManager("MelroLia.Properties.Resources", typeof(Resources).Assembly);
					Resources.resourceMan = resourceManager;
				}
				return Resources.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return Resources.resourceCulture;
			}
			set
			{
				Resources.resourceCulture = value;
			}
		}

		internal Resources()
		{
		}
	}
}
