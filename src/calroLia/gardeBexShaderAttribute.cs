using System;

namespace calroLia {
  /// <summary>
  /// One shader of a model; the hash tells shaders apart, so gardeBexContainer keeps each once.
  /// </summary>
  [Serializable]
  public class gardeBexShaderAttribute {
    public string name = string.Empty;
    public string hash = string.Empty;
  }
}
