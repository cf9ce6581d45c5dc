using UnityEngine;
using System.IO;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using Ionic.Zip;

using P31RestKit;

namespace calroLia {
  [XmlRoot("gardeBexContainer")]
  public class gardeBexContainer{
    
    private static gardeBexContainer container;

    /// <summary>
    /// XmlSerializer skips static members, so this path is never written to the XML.
    /// </summary>
    [XmlElement]
    public static string gardeBexFilePath = string.Empty;
    [XmlElement]
    public string lastUpdated = string.Empty;
    [XmlArray("meshAttributes"), XmlArrayItem("Mesh")]
    public List<gardeBexMeshAttribute> meshAttributes = new List<gardeBexMeshAttribute>();
    [XmlElement]
    public float assetSize;

    [XmlArray("AssetPaths"), XmlArrayItem("Asset")]
    public List<string> assetPaths;
    
    [XmlArray("textureAttributes"), XmlArrayItem("Texture")]
    public List<gardeBexTextureAttribute> textureAttributes = new List<gardeBexTextureAttribute>();
    
    [XmlArray("shaderAttributes"), XmlArrayItem("Shader")]
    public List<gardeBexShaderAttribute> shaderAttributes = new List<gardeBexShaderAttribute>();

    private List<string> shaderHashes = new List<string>();

    /// <summary>
    /// Not used by any member here.
    /// </summary>
    private double CHUNK_SIZE = 10 * 1000 * 1000;

    /// <summary>
    /// Converts the byte count to megabytes. For example, 2097152 gives 2.
    /// </summary>
    public float AssetSize {
      get {return assetSize / 1024 / 1024;}
    }

    public void Add( gardeBexMeshAttribute meshAttribute ) {
      meshAttributes.Add( meshAttribute );
    }

    public void Add( gardeBexTextureAttribute textureAttribute ) {
      textureAttributes.Add( textureAttribute );
    }

    /// <summary>
    /// Skips shaders whose hash has already been added. The hash list is private and is not
    /// serialised, so after a reload it starts empty.
    /// </summary>
    public void Add( gardeBexShaderAttribute shaderAttribute ) {
      if(!shaderHashes.Contains(shaderAttribute.hash)) {
        shaderHashes.Add(shaderAttribute.hash);
        shaderAttributes.Add( shaderAttribute );
      }
    }

    /// <summary>
    /// Searches every folder under Assets on each call and takes the first match, which depends on
    /// directory enumeration order.
    /// </summary>
    private static void SetGardeBexPath() {
      // Look if the gardeBex was recently imported. (Use only file name. Not the whole path)
      string[] eucl3Ds = Directory.GetDirectories(Application.dataPath, "*GardeBex", SearchOption.AllDirectories);

      if( eucl3Ds.Length < 1 ) { // not imported . Please import gardeBex package for calroLia
        return;
      }

      gardeBexFilePath = eucl3Ds[0].Replace("\\", "/"); 
    }

    private gardeBexContainer(){
    }
    
    public static gardeBexContainer GetContainer(){

      gardeBexContainer.SetGardeBexPath();
      
      // The cache only applies once a path has been found. If no folder matches and nothing is
      // cached, this returns null.
      if( container == null && gardeBexFilePath != String.Empty) { // Container has not set yet.

        string fullPath = Path.Combine(Path.Combine(Application.dataPath, gardeBexFilePath), "Editor/gardeBexContainer.xml");
        // Deserialisation may return null if the root element is not gardeBexContainer.
        if(File.Exists(fullPath)) { // assets has already updated. We don't need to check again.
          using (XmlReader reader = XmlReader.Create(fullPath)) {
            XmlSerializer serializer = new XmlSerializer(typeof(gardeBexContainer));
            container = serializer.Deserialize(reader) as gardeBexContainer;
          }
        }else{
          container = new gardeBexContainer();
        }
      }
      
      return container;
    }
  }
} // namespace gardeBex
