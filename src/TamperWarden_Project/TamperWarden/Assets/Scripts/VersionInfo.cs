/*
 * Holds build version data read from an XML resource and cached in a static instance by Load, and
 * formats it for display, server and callback use. Setters mark the object changed only when the
 * value differs. Save clears the flag and writes the XML under the project's Resources folder.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System;
using System.Reflection;

[XmlType(TypeName="VersionInfo")]
public class VersionInfo {
	
	

	bool changed;


	private VersionInfo(){
		//default constructor is private!
		changed = false;
        
	}

	static VersionInfo instance = null;


	[XmlAttribute("KeyAlias")]
	public string keyAlias;
	public string KeyAlias{
		get{
			return keyAlias;
		}
		set{
			if(!value.Equals(keyAlias)){
				keyAlias = value;
				changed = true;
			}
		}
	}

	[XmlIgnore]
	public RuntimePlatform Platform{
		get{
			return Application.platform;
		}
	}

	[XmlAttribute("BundleVersion")]
	public string bundleVersion;
	public string BundleVersion{
		get{
			return bundleVersion;
		}
		set{
			if(!value.Equals(bundleVersion)){
				bundleVersion = value;
				changed = true;
			}
		}
	}

	[XmlAttribute("BundleVersionCode")]
	public int bundleVersionCode;
	public int BundleVersionCode{
		get{
			return bundleVersionCode;
		}
		set{
			if(bundleVersionCode != value){
				bundleVersionCode = value;
				changed = true;
			}
		}
	}

	[XmlAttribute("RequireOBB")]
	public bool requireOBB;
	public bool RequireOBB{
		get{
			return requireOBB;
		}
		set{
			if(requireOBB != value){
				requireOBB = value;
				changed = true;
			}
		}
	}

	public bool Changed{
		get{
			return changed;
		}
	}

	public override string ToString ()
	{
		// An empty alias gives "UNSIGNED 1.2.34" and RELEASE gives "1.2.34"; any other alias is
		// followed by a space, as in "BETA 1.2.34".
		return	 (string.IsNullOrEmpty(keyAlias) ?  "UNSIGNED " : keyAlias.Equals("RELEASE") ? string.Empty : keyAlias + " ") + BundleVersion + "." + BundleVersionCode;
	}

	public string ToSimplifiedString()
	{
		return BundleVersion + "." + BundleVersionCode;
	}

	public string ToServerString()
	{
		// With the development key the result is prefixed with DEV. or TEST. and then the builder
		// tag; any other key returns only version and code.
		if (GameSparksSettings.ApiKey == "DEV_API_KEY_PLACEHOLDER")
		{
			if (GameSparksSettings.PreviewBuild)
				return "DEV." + FindBuilderTag() + ToSimplifiedString();
			
			return "TEST." + FindBuilderTag() + ToSimplifiedString();
		}
		
		return ToSimplifiedString();
	}

	string FindBuilderTag()
	{
		TextAsset builderTag = Resources.Load<TextAsset> ("LastBuildBy");
		if (builderTag == null) {
			// When the resource is absent, the prefix reduces to plain DEV. or TEST.
			return string.Empty;
		} else {
			return builderTag.text + ".";
		}
	}


	string FindBuildDate()
	{
		Version version = Assembly.GetExecutingAssembly().GetName().Version;
		DateTime baseDate = new DateTime(2000, 1, 1);
		// The build field counts days and the revision counts two-second units. For example, build
		// 10 and revision 1800 add 10 days and 3600 seconds to the base date.
		TimeSpan buildTime = new TimeSpan(version.Build, 0, 0, version.Revision * 2);
		DateTime buildDateTime = baseDate.Add(buildTime);
		string targetDateString = buildDateTime.ToString("dd/MM/yy HH:mm");
		return targetDateString;
	}

	public static string GetCallbackCode()
	{
		if (GameSparksSettings.ApiKey == "DEV_API_KEY_PLACEHOLDER")
		{
			if (GameSparksSettings.PreviewBuild)
				return "dev";
			
			return "test";
		}
		else if (GameSparksSettings.ApiKey == "LIVE_API_KEY_PLACEHOLDER")
		{
			return "rev";
		}
		
		// Any key other than the two placeholders yields null.
		return null;
	}

	

	public void Save(){
		changed = false;
		SerializeClass(Application.dataPath + "/Resources/VersionInfo.xml", this);
	}
	
	public static VersionInfo Load(){
		// The resource is read only on the first call; reloading requires ForceLoad.
		if(instance == null){
			ForceLoad ();
		}
		return instance;
	}


	public static VersionInfo ForceLoad(){
		TextAsset x = Resources.Load<TextAsset>("VersionInfo");
		if( x == null){
            // A missing resource gives a default instance with requireOBB true. It is cached but
            // not written to disk.
            instance = new VersionInfo();
            instance.requireOBB = true;
        }
		else
			instance = DeserializeClass<VersionInfo>(x.text);
		return instance;
	}
	
	private static T DeserializeClass<T>(string text) {
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		return (T)serializer.Deserialize( new StringReader(text));
	}


	private static void SerializeClass<T>(string file, T structure) 
	{
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		FileStream fs = new FileStream(file, FileMode.Create);
		serializer.Serialize(fs, structure);
		fs.Close();
	}

	
}
