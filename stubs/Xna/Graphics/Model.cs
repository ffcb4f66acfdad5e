// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics): Model, ModelBone, ModelMesh. A model holds the
// frames of its .x file as bones and no meshes. Not part of the game.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Model
    {
        internal Model(IList<ModelBone> bones)
        {
            Bones = new ReadOnlyCollection<ModelBone>(bones);
            Meshes = new ReadOnlyCollection<ModelMesh>(new ModelMesh[0]);
        }

        public ReadOnlyCollection<ModelBone> Bones { get; private set; }

        public ReadOnlyCollection<ModelMesh> Meshes { get; private set; }
    }

    public class ModelBone
    {
        internal ModelBone(string name, Matrix transform, ModelBone parent, int index)
        {
            Name = name;
            Transform = transform;
            Parent = parent;
            Index = index;
        }

        public string Name { get; private set; }

        // Relative to the parent bone.
        public Matrix Transform { get; set; }

        public ModelBone Parent { get; private set; }

        public int Index { get; private set; }
    }

    public class ModelMesh
    {
        internal ModelMesh()
        {
        }

        public string Name { get; private set; }

        public BoundingSphere BoundingSphere { get; private set; }
    }
}
