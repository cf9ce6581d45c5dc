using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using Ionic.Zip;
using UnityEngine;

namespace calroLia {
  /// <summary>
  /// Packs a game object's model for printing: each mesh under it as a Wavefront OBJ file, placed in
  /// the object's own space, and each texture its renderers' materials use as a PNG file, in one
  /// zip.
  /// </summary>
  public static class gardeBexSerializer {

    public static byte[] serializeGameObject( GameObject obj ) {
      // Holds full file names with their extension, so a mesh and a texture may share a base name.
      HashSet<string> names = new HashSet<string>();
      // A texture used by several materials or renderers is written only once.
      HashSet<Texture2D> textures = new HashSet<Texture2D>();

      using( ZipFile zip = new ZipFile() ) {
        foreach( MeshFilter filter in obj.GetComponentsInChildren<MeshFilter>() ) {
          Mesh mesh = filter.sharedMesh;
          if( mesh != null ) {
            zip.AddEntry( uniqueName( names, mesh.name, ".obj" ), meshToObj( mesh, filter.transform, obj.transform ) );
          }
        }

        foreach( Renderer renderer in obj.GetComponentsInChildren<Renderer>() ) {
          foreach( Material material in renderer.sharedMaterials ) {
            // Only the main texture is packed, and only when it is a Texture2D. EncodeToPNG needs
            // the texture to be readable.
            Texture2D texture = ( material != null ) ? material.mainTexture as Texture2D : null;
            if( texture != null && textures.Add( texture ) ) {
              zip.AddEntry( uniqueName( names, texture.name, ".png" ), texture.EncodeToPNG() );
            }
          }
        }

        using( MemoryStream stream = new MemoryStream() ) {
          zip.Save( stream );
          return stream.ToArray();
        }
      }
    }

    /// <summary>
    /// OBJ is right-handed, so x is mirrored and each triangle's winding reversed.
    /// </summary>
    private static byte[] meshToObj( Mesh mesh, Transform part, Transform root ) {
      Vector3[] vertices = mesh.vertices;
      Vector3[] normals = mesh.normals;
      Vector2[] uv = mesh.uv;
      int[] triangles = mesh.triangles;
      // Normals or UVs whose count differs from the vertex count are left out, since faces reuse
      // the vertex index for them.
      bool hasNormals = normals != null && normals.Length == vertices.Length;
      bool hasUv = uv != null && uv.Length == vertices.Length;

      StringBuilder obj = new StringBuilder();
      obj.Append( "o " ).Append( mesh.name ).Append( '\n' );
      foreach( Vector3 vertex in vertices ) {
        // Converts through world space into root's space, so parts keep their placement relative
        // to the root.
        Vector3 v = root.InverseTransformPoint( part.TransformPoint( vertex ) );
        // The invariant culture keeps the decimal point a dot in every locale.
        obj.Append( string.Format( CultureInfo.InvariantCulture, "v {0} {1} {2}\n", -v.x, v.y, v.z ) );
      }
      if( hasUv ) {
        foreach( Vector2 t in uv ) {
          obj.Append( string.Format( CultureInfo.InvariantCulture, "vt {0} {1}\n", t.x, t.y ) );
        }
      }
      if( hasNormals ) {
        foreach( Vector3 normal in normals ) {
          Vector3 n = root.InverseTransformDirection( part.TransformDirection( normal ) );
          obj.Append( string.Format( CultureInfo.InvariantCulture, "vn {0} {1} {2}\n", -n.x, n.y, n.z ) );
        }
      }
      // Writing 0,2,1 instead of 0,1,2 reverses the winding to match the mirrored x. A trailing
      // partial triangle is skipped.
      for( int i = 0; i + 2 < triangles.Length; i += 3 ) {
        obj.Append( "f " ).Append( faceVertex( triangles[i], hasUv, hasNormals ) )
           .Append( ' ' ).Append( faceVertex( triangles[i + 2], hasUv, hasNormals ) )
           .Append( ' ' ).Append( faceVertex( triangles[i + 1], hasUv, hasNormals ) ).Append( '\n' );
      }
      return Encoding.UTF8.GetBytes( obj.ToString() );
    }

    private static string faceVertex( int index, bool hasUv, bool hasNormals ) {
      // OBJ indices start at 1, so vertex 0 is written as 1.
      string i = ( index + 1 ).ToString( CultureInfo.InvariantCulture );
      if( hasNormals ) {
        // One index serves v, vt and vn. With normals but no UV, index 4 gives "5//5".
        return i + "/" + ( hasUv ? i : string.Empty ) + "/" + i;
      }
      return hasUv ? i + "/" + i : i;
    }

    /// <summary>
    /// Parts and textures may share a name; later ones get a number.
    /// </summary>
    private static string uniqueName( HashSet<string> names, string name, string extension ) {
      // A null or empty name falls back to "model".
      string baseName = string.IsNullOrEmpty( name ) ? "model" : name;
      string fileName = baseName + extension;
      // A second "wheel.obj" becomes "wheel_1.obj" and a third becomes "wheel_2.obj".
      for( int i = 1; !names.Add( fileName ); i++ ) {
        fileName = baseName + "_" + i + extension;
      }
      return fileName;
    }
  }
}
