/*
 * Draws meshes at a chosen position, rotation and scale, apart from the renderer that owns them,
 * either as queued Graphics draws or as editor gizmos. The two Draw overloads read a renderer's
 * shared mesh and materials, activate each shader pass with SetPass, and send every material to
 * DrawMesh with its index as the submesh index. DrawAsGizmo passes the skinned mesh to
 * DrawMeshAsGizmo with one color for the whole mesh.
 */
using UnityEngine;

namespace Solnelix
{
    public static class RendererExtensions
    {
        // Materials need a specific call to SetPass and can only act on a single renderer at once (even though Graphics.DrawMesh lets you pass in an array)
        // https://docs.unity3d.com/Manual/GraphicsCommandBuffers.html
        public static void DrawMesh( this Mesh _mesh, Vector3 _position, Quaternion _rotation, Vector3 _scale, Material _material, int _layer, int _subMeshIndex )
        {
            Matrix4x4 matrix = Matrix4x4.TRS( _position, _rotation, _scale  );
            Graphics.DrawMesh( _mesh, matrix, _material, _layer, null, _subMeshIndex );
        }

        public static void DrawMeshAsGizmo( this Mesh _mesh, Vector3 _position, Quaternion _rotation, Vector3 _scale, Color _color, bool _isWireframe )
        {
            // Gizmos.color stays set after this returns. Gizmos calls only draw inside
            // OnDrawGizmos or OnDrawGizmosSelected.
            Gizmos.color = _color;
            if( _isWireframe )
            {
                Gizmos.DrawWireMesh( _mesh, _position, _rotation, _scale );
            }
            else
            {
                Gizmos.DrawMesh( _mesh, _position, _rotation, _scale );
            }
        }

        public static void DrawAsGizmo( this SkinnedMeshRenderer _renderer, Vector3 _position, Quaternion _rotation, Vector3 _scale, Color _gizmoColor, bool _isWireframe = false )
        {
            // sharedMesh is the unskinned mesh, so the gizmo shows the rest pose, not the current
            // bone deformation.
            Mesh mesh = _renderer.sharedMesh;
            DrawMeshAsGizmo( mesh, _position, _rotation, _scale, _gizmoColor, _isWireframe );
        }

        public static void Draw( this SkinnedMeshRenderer _renderer, Vector3 _position, Quaternion _rotation, Vector3 _scale, int _layer )
        {
            Mesh mesh = _renderer.sharedMesh;
            Material[] renderMaterials = _renderer.sharedMaterials;
            // Material i is drawn with submesh i: with two materials, submesh 0 uses the first and
            // submesh 1 the second. Null slots are skipped, and a pass whose SetPass returns false
            // is not drawn.
            for( int materialIndex = 0; materialIndex < renderMaterials.Length; ++materialIndex )
            {
                if( renderMaterials[ materialIndex ] != null )
                {
                    for( int passIndex = 0; passIndex < renderMaterials[ materialIndex ].passCount; ++passIndex )
                    {
                        if( renderMaterials[ materialIndex ].SetPass( passIndex ) )
                        {
                            DrawMesh( mesh, _position, _rotation, _scale, renderMaterials[ materialIndex ], _layer, materialIndex );
                        }
                    }
                }
            }
        }

        public static void Draw( this MeshRenderer _meshRend, Vector3 _position, Quaternion _rotation, Vector3 _scale, int _layer )
        {
            // A MeshRenderer gets its mesh from a MeshFilter on the same GameObject. Without one,
            // it logs an error and draws nothing.
            MeshFilter meshFilter = _meshRend.GetComponent< MeshFilter >();
            if( !meshFilter )
            {
                Debug.LogError( "No valid mesh filter for this renderer: " + _meshRend.name );
                return;
            }
            Mesh mesh = meshFilter.sharedMesh;
            Material[] renderMaterials = _meshRend.sharedMaterials;
            for( int materialIndex = 0; materialIndex < renderMaterials.Length; ++materialIndex )
            {
                if( renderMaterials[ materialIndex ] != null )
                {
                    for( int passIndex = 0; passIndex < renderMaterials[ materialIndex ].passCount; ++passIndex )
                    {
                        if( renderMaterials[ materialIndex ].SetPass( passIndex ) )
                        {
                            DrawMesh( mesh, _position, _rotation, _scale, renderMaterials[ materialIndex ], _layer, materialIndex );
                        }
                    }
                }
            }
        }
    }
}
