namespace calroLia {
  /// <summary>
  /// The service's answer to one request: error is set when it refused or could not be reached,
  /// and msg holds the created token or id, or else the reason.
  /// </summary>
  public class gardeBexResponse {
    public bool error;
    public string msg;

    public gardeBexResponse() {
    }

    public gardeBexResponse( bool error, string msg ) {
      this.error = error;
      this.msg = msg;
    }
  }
}
