/*
 * Tree view that loads an assembly file and recursively builds a tree of the assemblies it
 * references. It keeps only assemblies that carry a company attribute and drops framework and
 * excluded vendor assemblies by name. AddRootAssembly loads the root and CreateAssemblyNode
 * recurses through the references. Analyze then flags, with image 1, any assembly name that shows
 * up with a second version.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Collections;

namespace LanvaVan.Utils.ComponentModel
{
	public class DependencyTreeview : TreeView
	{
		private IContainer components;

		private System.Windows.Forms.ImageList imageList1;

		public DependencyTreeview() : base() {
			InitializeComponent();
			ImageList = this.imageList1;
		}

		protected override void Dispose( bool disposing ) {
			if( disposing && components != null ) { // Release the icon resource.
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( LanvaVan.Utils.ComponentModel.DependencyTreeview ) );
			this.imageList1 = new System.Windows.Forms.ImageList( components );
			this.imageList1.ImageSize = new System.Drawing.Size( 16, 16 );
			this.imageList1.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "imageList1.ImageStream" ) ) );
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;

		}

		public void AddRootAssembly( string fileName ) {
			if( !System.IO.File.Exists( fileName ) )
				return;
			string directory = System.IO.Path.GetDirectoryName( fileName );
			// This changes the process-wide current directory. The same folder becomes the base
			// for resolving every referenced assembly.
			System.IO.Directory.SetCurrentDirectory( directory );
			AddRootAssembly( System.Reflection.AssemblyName.GetAssemblyName( fileName ), fileName, directory );
		}
		
		public void AddRootAssembly( AssemblyName assemblyName, string fileName, string codeBase ) {
			TreeNode node = CreateAssemblyNode( assemblyName, fileName, codeBase );
			if( node != null ) {
				Nodes.Add( node );
			}
			Analyze();
		}

		public void ExpandToLanvaVan() {
			CollapseAll();
			ExpandToLanvaVan( Nodes );
		}

		/// <summary>
		/// Expands nodes whose company attribute contains "eco", and recurses into all children
		/// whether or not the parent matched.
		/// </summary>
		public void ExpandToLanvaVan( TreeNodeCollection c ) {
			foreach( AssemblyNode x in c ) {
				if( x.IsEco )
					x.Expand();
				ExpandToLanvaVan( x.Nodes );
			}
		}

		public void Analyze() {
			Hashtable table = new Hashtable();
			Analyze( table, Nodes );
		}

		private void Analyze( Hashtable table, TreeNodeCollection c ) {
			foreach( AssemblyNode x in c ) {
				// Walks the tree depth-first, and the first node found with a name sets the
				// reference version. If lib 1.0 is met before lib 2.0, only the 2.0 node is
				// flagged.
				if( !table.ContainsKey( x.Name ) ) {
					table.Add( x.Name, x.Version );
				} else {
					Version v = table[ x.Name ] as Version;
					if( x.Version != v )
						x.IsDifferent = true;
				}
				Analyze( table, x.Nodes );
			}
		}

		public void Clear() {
			this.Nodes.Clear();
		}
		#region Assembly treenode
		internal class AssemblyNode : TreeNode
		{
			readonly bool _isEco;
			readonly Version _version;
			readonly string _name;
			bool _isDifferent;

			/// <summary>
			/// An error node shows the exception message and the file name, uses that text as its
			/// Name, has no Version and starts out flagged.
			/// </summary>
			public AssemblyNode( Exception ex, string text ) {
				_name = Text = String.Format( "{0} ({1})", ex.Message, text );
				IsDifferent = true;
			}

			public AssemblyNode( AssemblyName assemblyName, Assembly assembly ) {
				Text = MakeText( assemblyName, assembly.Location );
				if( IsFromCompany( assembly, "eco" ) ) {
					_isEco = true;
				}
				_version = assemblyName.Version;
				_name = assemblyName.Name;
				IsDifferent = false;
			}

			string MakeText( AssemblyName assemblyName, string location ) {
				return String.Format( "{0}, {1},  ({2})", assemblyName.Name, assemblyName.Version, location );
			}

			public bool IsEco {
				get { return _isEco; }
			}

			public Version Version {
				get { return _version; }
			}

			public string Name {
				get { return _name; }
			}

			public bool IsDifferent {
				get { return _isDifferent; }
				set {
					_isDifferent = value;
					if( !_isDifferent ) {
						ImageIndex = -1;
						return;
					}
					ImageIndex = 1;
				}
			}
		}
		#endregion

		bool IsFromSystem( AssemblyName assemblyName ) {
			// This is a substring test on the lowercased full name, so any assembly with "system"
			// anywhere in its name is skipped.
			string name = assemblyName.FullName.ToLower();
			if( name.IndexOf( "system" ) >= 0 )
				return true;
			if( name.IndexOf( "mscorlib" ) >= 0 )
				return true;
			return false;
		}

		TreeNode CreateAssemblyNode( AssemblyName assemblyName, string fileName, string codeBase ) {
			Assembly assembly = null;
			if( IsFromSystem( assemblyName ) )
				return null;
			// When a base folder is known and the name has no CodeBase, the file is looked for as
			// Name.dll in that folder. For example, Foo in C:\App gives C:\App\Foo.dll.
			if( !codeBase.Equals( "" ) && assemblyName.CodeBase == null ) {
				fileName = codeBase + "\\" + assemblyName.Name + ".dll";
			}
			try {
				if( fileName.Equals( "" ) ) {
					assembly = Assembly.Load( assemblyName );
				} else {
					assembly = Assembly.LoadFile( fileName );
				}
			} catch( System.IO.FileNotFoundException ) {
				return null;
			} catch( Exception ex ) {
				Console.WriteLine( ex );
				return new AssemblyNode( ex, fileName );
			}
			if( !HasCompany( assembly ) )
				return null;
			if( IsFromCompany( assembly, "microsoft" ) )
				return null;
			if( IsFromCompany( assembly, "xceed" ) )
				return null;
			AssemblyNode node = new AssemblyNode( assemblyName, assembly );
			// Children get an empty file name but the root's folder, so every level resolves
			// against the root's folder.
			foreach( AssemblyName name in assembly.GetReferencedAssemblies() ) {
				TreeNode childNode = CreateAssemblyNode( name, "", codeBase );
				if( childNode != null )
					node.Nodes.Add( childNode );
			}
			return node;
		}

		static AssemblyCopyrightAttribute GetAssemblyCopyrightAttribute( Assembly assembly ) {
			return (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(
				assembly, typeof( AssemblyCopyrightAttribute ) );
		}

		static AssemblyCompanyAttribute GetAssemblyCompanyAttribute( Assembly assembly ) {
			return (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(
				assembly, typeof( AssemblyCompanyAttribute ) );
		}

		static bool HasCompany( Assembly assembly ) {
			if( GetAssemblyCompanyAttribute( assembly ) == null )
				return false;
			return true;
		}

		static bool IsFromCompany( Assembly assembly, string companyName ) {
			AssemblyCompanyAttribute nameAttribute = GetAssemblyCompanyAttribute( assembly );
			if( nameAttribute == null )
				return false;
			if( nameAttribute.Company.ToLower().IndexOf( companyName.ToLower() ) >= 0 )
				return true;
			return false;
		}
	}
}
