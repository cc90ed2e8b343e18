/*
 * Keeps the drafter panel's current project id, category, filter text and two flags in a per-user
 * registry key, Software plus kApplicationName, and reads them back; a helper reads one string
 * value from any per-user key path.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace VelbeRex.Revit.Addin.Drafter
{
	internal class DrafterPreferences {

		public static string kApplicationName = "ZALSAREN_CollectionsPanel";

		/// <summary>
		/// Stored under the value name "mCurrentCollectionId", and mEnableDrafter under
		/// "mEnableCollectionsPanel", so renaming either value name stops older settings from being
		/// read.
		/// </summary>
		public string mCurrentProjectId		= "";
		public string mCurrentCategory		= "";
		public string mCurrentFilterText	= "";
		
		public bool mEnableDrafter			= true;
		public bool mIsGridView				= false;
		
		public void WritePreferences()
		{
		    RegistryKey rk_base = Registry.CurrentUser.OpenSubKey("Software", true);
		    RegistryKey rk = rk_base.CreateSubKey(kApplicationName);

			// A null string is skipped, so the value already stored stays in the registry.
			if( this.mCurrentProjectId != null )
				rk.SetValue( "mCurrentCollectionId", this.mCurrentProjectId );
		
			if( this.mCurrentCategory != null )
				rk.SetValue( "mCurrentCategory", this.mCurrentCategory );
			
			if( this.mCurrentFilterText != null )
				rk.SetValue( "mCurrentFilterText", this.mCurrentFilterText );

			// SetValue stores a bool as the text "True" or "False", which Convert.ToBoolean parses
			// back when read.
			rk.SetValue( "mEnableCollectionsPanel", this.mEnableDrafter );
			rk.SetValue( "mIsGridView", this.mIsGridView );
		}
		
		public void ReadPreferences()
		{
			try {
				
			    using( RegistryKey rk = Registry.CurrentUser.OpenSubKey( "Software\\" + kApplicationName ) ) {
					
			    	if(rk != null) {
						
						// "as string" yields null for a missing value, and Convert.ToBoolean(null)
						// returns false, so a missing flag reads as false even though
						// mEnableDrafter defaults to true.
						this.mCurrentProjectId 		= rk.GetValue( "mCurrentCollectionId" ) as string;
						this.mCurrentCategory		= rk.GetValue( "mCurrentCategory" ) as string;
						this.mCurrentFilterText 	= rk.GetValue( "mCurrentFilterText" ) as string;
						this.mEnableDrafter			= Convert.ToBoolean( rk.GetValue( "mEnableCollectionsPanel" ) );
						this.mIsGridView			= Convert.ToBoolean( rk.GetValue( "mIsGridView" ) );
	
					}
			    }
			    
			} catch(Exception) {
			}
		}
		
		
		public string GetStringValueFromRegistry( string path, string value )
		{
			// The result is "" when the key is missing or any exception occurs, but null when the
			// key exists without a string value.
			string result = "";
			
			try {
			    using( RegistryKey rk = Registry.CurrentUser.OpenSubKey( path, false ) ) {

			    	if(rk != null) {
						result = rk.GetValue( value ) as string;
					}
			    }
			    
			} catch(Exception) {
			}
			
			return result;
		}
	}
}
