using System;
using System.Collections;

using Newtonsoft.Json;
using UnityEngine;

namespace calroLia {
  /// <summary>
  /// One request to the service: posts the form, with the API key added, to gardeBexRuntime's
  /// protocol + domain + endpoint through WWW, and calls back with the answer once it is in. The
  /// request runs on a hidden object of its own that is removed when it is done.
  /// </summary>
  public class eucl3DWWW {
    private string url;
    private WWWForm form;
    private Action<gardeBexResponse> callback;
    private bool verbose;

    /// <summary>
    /// Drives the request's coroutine, since the caller need not be a MonoBehaviour.
    /// </summary>
    private class Runner : MonoBehaviour {
    }

    /// <param name="verbose">Logs the request and its answer.</param>
    public eucl3DWWW( string endpoint, WWWForm form, Action<gardeBexResponse> callback, bool verbose ) {
      this.url = gardeBexRuntime.protocol + gardeBexRuntime.gardeBexDomain + endpoint;
      this.form = form;
      this.callback = callback;
      this.verbose = verbose;

      form.AddField( "key", gardeBexRuntime.APIKey );

      GameObject host = new GameObject( "eucl3DWWW" );
      UnityEngine.Object.DontDestroyOnLoad( host );
      host.AddComponent<Runner>().StartCoroutine( Send( host ) );
    }

    private IEnumerator Send( GameObject host ) {
      if( verbose ) {
        Debug.Log( "eucl3DWWW: POST " + url );
      }

      WWW www = new WWW( url, form );
      yield return www;

      gardeBexResponse response = Read( www );
      if( verbose ) {
        Debug.Log( "eucl3DWWW: " + url + " -> " + ( response.error ? "error " : "" ) + response.msg );
      }

      UnityEngine.Object.Destroy( host );

      if( callback != null ) {
        callback( response );
      }
    }

    /// <summary>
    /// The answer is a JSON object with error and msg. A failed request is an error whatever its
    /// body says; one without a readable body carries WWW's error text.
    /// </summary>
    private static gardeBexResponse Read( WWW www ) {
      gardeBexResponse response = null;
      try {
        response = JsonConvert.DeserializeObject<gardeBexResponse>( www.text );
      } catch( JsonException ) {
      }

      if( response == null ) {
        return new gardeBexResponse( true, www.error );
      }
      if( !string.IsNullOrEmpty( www.error ) ) {
        response.error = true;
      }
      return response;
    }
  }
}
