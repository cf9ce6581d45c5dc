using System;

namespace calroLia {
  /// <summary>
  /// One mesh of a model, as gardeBexContainer lists it.
  /// </summary>
  [Serializable]
  public class gardeBexMeshAttribute {
    public string name = string.Empty;
    public int vertexCount;
    public int triangleCount;
  }
}
