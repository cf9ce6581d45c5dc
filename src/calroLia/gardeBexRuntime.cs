using UnityEngine;
using System.Collections.Generic;

namespace calroLia {
  /// <summary>
  /// Runtime settings asset, loaded from Resources/gardeBexRuntime.
  /// </summary>
  public class gardeBexRuntime : ScriptableObject {

    private static gardeBexRuntime container;

    [SerializeField]
      private List<string> _meshes;
    [SerializeField]
      private List<string> _textures;
    [SerializeField]
      private List<gardeBexShaderAttribute> _shaders;
    [SerializeField]
      private List<string> _shadernames;
    [SerializeField]
      private string _apikey;
    [SerializeField]
      private string _gardeBexDomain = "api.gardebex.com/v1/";
    [SerializeField]
      private string _protocol = "https://";

    public static gardeBexRuntime Container{
      get{
        if(container == null) {
          container = Resources.Load("gardeBexRuntime") as gardeBexRuntime;
          if( container == null )
            {
              // If there is no asset, a new instance is created with its lists left unassigned, so
              // the list getters can return null.
              container = ScriptableObject.CreateInstance<gardeBexRuntime>();
            }
        }
        return container;
      }
    }
    public static List<string> meshes {
      get{ return Container._meshes; }
    }
    public static List<string> textures {
      get{ return Container._textures; }
    }
    public static List<string> shaderNames {
      get{ return Container._shadernames; }
    }
    public static List<gardeBexShaderAttribute> shaders {
      get{ return Container._shaders; }
    }
    /// <summary>
    /// Setters change only the in-memory instance; whether the value persists depends on whether it
    /// was loaded from an asset.
    /// </summary>
    public static string APIKey {
      get{ return Container._apikey; }
      set{ Container._apikey = value; }
    }
    public static string gardeBexDomain {
      get{ return Container._gardeBexDomain; }
      set{ Container._gardeBexDomain = value; }
    }
    public static string protocol {
      get{ return Container._protocol; }
      set{ Container._protocol = value; }
    }
  }
}
