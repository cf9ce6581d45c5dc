using System;

namespace calroLia {
  /// <summary>
  /// One texture of a model, as gardeBexContainer lists it.
  /// </summary>
  [Serializable]
  public class gardeBexTextureAttribute {
    public string name = string.Empty;
    public int width;
    public int height;
  }
}
