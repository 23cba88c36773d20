/*
 * Holds one node of a scene tree: its name, level of detail, visibility and mouse-rectangle
 * conditions, and an ordered stack of transform items that mixes static transformations and
 * animations. Children live in a private list. AddChild and ReplaceChild set each child's Parent,
 * which the upward walks in RootNode, IsAnimated and GetTotalTransformation follow. Recursive
 * queries descend through the children to gather nodes, bounding boxes, content and
 * level-of-detail matches, and they rely on HasContent, which content-bearing subclasses override.
 * GetTransformation combines one node's stack, GetTotalTransformation chains those results up
 * through the parents, and the reordering and axis helpers edit the stack in place.
 */
using EvviRex.Geometry;
using System.ComponentModel;
using EvviRex.Utils;
using EvviRex.Interfaces.Interfaces;

namespace EvviRex.Object.DataModel;

public class SceneGraphNode
{
    /// <summary>
    /// Raw name. Null or empty means unnamed, and the Name getter then falls back to the type name.
    /// </summary>
    private string _name;
    private readonly List<SceneGraphNode> _children = [];


    /// <summary>
    /// -1 is the starting value; HasChildrenWithLod and IsDuplicate compare Lod exactly.
    /// </summary>
    [Browsable(false)] 
    public int Lod { get; set; } = -1;

    /// <summary>
    /// Set only by AddChild and ReplaceChild; RemoveChild, RemoveChildren and ReplaceChild leave it
    /// unchanged on the nodes they take out.
    /// </summary>
    [Browsable(false)] [McxObjIgnore] 
    public SceneGraphNode Parent { get; private set; }
        
    [Browsable(false)] 
    public string VisibilityCondition { get; set; }

    [Browsable(false)] 
    public string MouseRectangle { get; set; }
        
    /// <summary>
    /// Order matters: GetTransformation composes the items in list order, and
    /// OrderTransformationsAndAnimations and the AddTransform methods edit this list directly.
    /// </summary>
    [Browsable(false)] [McxObjIgnore] 
    public List<ITransformItem> TransformItems { get; } = [];
        
    [Browsable(false)] [McxObjIgnore] 
    public bool HasName => !string.IsNullOrEmpty(_name);
        
    [Description("Node name")] 
    [Category("General")]
    [Browsable(true)]
    public string Name
    {
        get
        {
            // With no name and no ToString override, ToString yields the full type name, so
            // skipping 25 characters drops "EvviRex.Object.DataModel." and leaves for example
            // "SceneGraphNode".
            return HasName ? _name : ToString().Substring(25);
        }
        set
        {
            // Null clears the name; any other value is stored as returned by
            // RemoveIllegalChars.FromString, and an empty result still counts as unnamed.
            if (value != null)
            {
                _name = RemoveIllegalChars.FromString(value, true);
            }
            else
            {
                _name = null;
            }
        }
    }


    /// <summary>
    /// Follows Parent links to the top node, and returns this node when it has no parent.
    /// </summary>
    protected SceneGraphNode RootNode
    {
        get
        {
            var node = this;
            while (node.Parent != null)
            {
                node = node.Parent;
            }
            return node;
        }
    }
        
    /// <summary>
    /// Subclasses override this to keep their own type. The copy gets deep-cloned children and
    /// transforms, and its Parent stays unset.
    /// </summary>
    public virtual SceneGraphNode Clone()
    {
        var cloneNode = new SceneGraphNode();

        CopyAttributesChildrenTransforms(cloneNode);

        return cloneNode;
    }
        
    /// <summary>
    /// Writes _name directly, so the setter's filtering is skipped. Children and transform items
    /// are appended to whatever toNode already holds rather than replacing it.
    /// </summary>
    public void CopyAttributesChildrenTransforms(SceneGraphNode toNode, bool copyChildren = true, bool copyLod = true)
    {
        toNode._name = _name;
        toNode.VisibilityCondition = VisibilityCondition;

        toNode.MouseRectangle = MouseRectangle;

        if(copyLod)
        {
            toNode.EmptyLod = EmptyLod;
            toNode.Lod = Lod;
        }

        if(copyChildren)
        {
            foreach (var child in _children)
            {
                // Clone is virtual, so each copied child keeps its subclass type, and AddChild
                // makes toNode its Parent.
                toNode.AddChild(child.Clone());
            }
        }

        foreach (var trans in TransformItems)
        {
            toNode.TransformItems.Add(trans.Clone());
        }
    }
        
    [Browsable(false)] [McxObjIgnore] 
    public List<SceneGraphNode> NodeList
    {
        get
        {
            // Pre-order: this node first, then each child's whole subtree in child order.
            var list = (List<SceneGraphNode>) [this];

            foreach (var sceneGraphNode in _children)
            {
                list.AddRange(sceneGraphNode.NodeList);
            }
            return list;
        }
    }
        
    /// <summary>
    /// Returns true when there are no children at all.
    /// </summary>
    public bool AllChildModelPart()
    {
        foreach (var child in _children)
        {
            if (child is not ModelPart)
            {
                return false;
            }
        }

        return true;
    }
        
    /// <summary>
    /// Children's boxes are summed with applyTransformation left at its default, so each child
    /// always applies its own transform before this node applies its own on top.
    /// </summary>
    public virtual BoundingBox GetBoundingBox(double time = 0, bool ignoreCfgPoint = false, bool applyTransformation = true)
    {
        var totalBoundingBox = new BoundingBox();

        foreach (var child in _children)
        {
            // With ignoreCfgPoint set, CfgPoint children and their subtrees are skipped, and the
            // flag is passed down so deeper CfgPoints are skipped too.
            if (!ignoreCfgPoint || child is not CfgPoint)
            {
                var boundingBoxChild = child.GetBoundingBox(time, ignoreCfgPoint);

                totalBoundingBox += boundingBoxChild;
            }
        }

        // A box whose Min equals Max, such as one summed from no children, is returned
        // untransformed.
        if (applyTransformation && totalBoundingBox.Min != totalBoundingBox.Max)
        {
            // All eight corners are transformed, so the box still encloses the rotated contents.
            totalBoundingBox = totalBoundingBox.Transform(GetTransformation(time));
        }

        return totalBoundingBox;
    }

    /// <summary>
    /// True if this node or any descendant reports content; the loop does not stop at the first
    /// hit.
    /// </summary>
    public virtual bool HasContentTree()
    {
        var HasContentTreeVar = HasContent();

        foreach (var child in _children)
        {
            bool HasContentTreeChild = child.HasContentTree();
            bool HasContentChild = child.HasContent();

            if (HasContentTreeChild || HasContentChild)
            {
                HasContentTreeVar = true;
            }
        }

        return HasContentTreeVar;
    }
        
    public virtual bool HasContent()
    {
        return false;
    }
        
    /// <summary>
    /// Walks the stack from last to first, so for items [A, B, C] the result is
    /// A.Multiply(B.Multiply(C.Multiply(identity))).
    /// </summary>
    public Transformation GetTransformation(double time = 0, bool ignoreAnimations = false, IRendererState rendererState = null)
    {
        var total = new Transformation();
        
        for (int i = TransformItems.Count - 1; i >= 0; i--)
        {
            var transItem = TransformItems[i];

            if (ignoreAnimations && transItem.IsAnimation()) continue;

            // When a renderer state reports an animation as inactive, its transformation comes
            // from the overload without a time. With no renderer state, every animation is
            // evaluated at time.
            if (transItem.IsAnimation() && rendererState != null && !rendererState.GetAnimationState((transItem as Animation)))
            {
                total = transItem.GetTransformation().Multiply(total);
            }
            else
            {
                total = transItem.GetTransformation(time).Multiply(total);
            }
        }

        return total;
    }

    public List<Animation> GetAnimations()
    {
        var animations = TransformItems.OfType<Animation>();

        return animations.ToList();
    }
        
    public int GetAnimationCount()
    {
        return GetAnimations().Count;
    }

    /// <summary>
    /// AnimationType.Any (-1) means any animation type.
    /// </summary>
    public bool HasAnimation(AnimationType animationType = AnimationType.Any)
    {
        foreach (var transform in TransformItems)
        {
            if (transform is Animation animation)
            {
                if (animationType == AnimationType.Any || animation.Type == animationType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Counts only static Transformation items, so a stack that holds only animations returns
    /// false.
    /// </summary>
    public bool HasTransformation()
    {
        return TransformItems.OfType<Transformation>().Any();
    }

    /// <summary>
    /// Checks this node and its ancestors up to but excluding root, and climbs to the top when root
    /// is not an ancestor. For this → parent → root, this and parent are checked.
    /// </summary>
    public bool IsAnimated(SceneGraphNode root)
    {
        var node = this;

        while (node != root && node != null)
        {
            if (node.HasAnimation())
            {
                return true;
            }

            node = node.Parent;
        }
        return false;
    }

    /// <summary>
    /// This node is checked only for animations, while its ancestors below root also count if they
    /// have a mouse rectangle or visibility condition. This node's own check runs even when it is
    /// root.
    /// </summary>
    public bool IsAnimatedOrCondition(SceneGraphNode root)
    {
        var node = this;

        if (node.HasAnimation())
        {
            return true;
        }

        node = node.Parent;

        while (node != root && node != null)
        {
            if (node.HasAnimation() || node.MouseRectangle != null || node.VisibilityCondition != null)
            {
                return true;
            }

            node = node.Parent;
        }
        return false;
    }

    /// <summary>
    /// Returns the nearest node from this one upward, this one included, that has an animation,
    /// mouse rectangle or visibility condition, or null on reaching root. Root is never returned,
    /// and it is expected to be this node or an ancestor because the loop ends only there.
    /// </summary>
    public SceneGraphNode GetAnimationOrConditionRoot(SceneGraphNode root)
    {
        var node = this;

        while (node != root)
        {
            if (node.HasAnimation() || node.MouseRectangle != null || node.VisibilityCondition != null)
            {
                return node;
            }

            node = node.Parent;
        }

        return null;
    }
        
    [Browsable(false)]
    public bool EmptyLod { get; set; }

    /// <summary>
    /// The removed node keeps its Parent set.
    /// </summary>
    public void RemoveChild(SceneGraphNode child)
    {
        _children.Remove(child);
    }

    public void RemoveChildren()
    {
        _children.Clear();
    }
        
    /// <summary>
    /// Starts from node's own transform, and ignoreAnimations applies only to that one; each
    /// parent's transform is then multiplied on the left. For this = A and a chain A → B → C with
    /// node = C, the result is A·B·C, or B·C with excludeThisNode. A node outside this subtree
    /// climbs to the tree's top.
    /// </summary>
    public Transformation GetTotalTransformation(SceneGraphNode node, double time = 0, bool excludeThisNode = false, bool ignoreAnimations = false)
    {
        var total = node.GetTransformation(time, ignoreAnimations);

        while (node.Parent != null && (excludeThisNode && node.Parent != this || !excludeThisNode && node != this))
        {
            total = node.Parent.GetTransformation(time).Multiply(total);
            node = node.Parent;
        }

        return total;
    }

    /// <summary>
    /// oldChild must be a direct child, since IndexOf returns -1 otherwise and RemoveAt then
    /// throws. The new child takes the same position.
    /// </summary>
    public void ReplaceChild(SceneGraphNode oldChild, SceneGraphNode newChild)
    {
        var index = _children.IndexOf(oldChild);
        _children.RemoveAt(index);
        _children.Insert(index, newChild);
        newChild.Parent = this;
    }

    /// <summary>
    /// The child is not taken out of any previous parent's list; only its Parent reference moves
    /// here.
    /// </summary>
    public void AddChild(SceneGraphNode child)
    {
        _children.Add(child);
        child.Parent = this;
    }

    public void AddChild(IReadOnlyCollection<SceneGraphNode> children)
    {
        foreach (var child in children)
        {
            AddChild(child);
        }
    }
        
    [Browsable(false)] [McxObjIgnore] 
    public SceneGraphNode FirstChild
    {
        get
        {
            if (_children.Count > 0)
            {
                return _children[0];
            }

            return null;
        }
    }

    /// <summary>
    /// Throws for an index outside the child list.
    /// </summary>
    public SceneGraphNode GetChild(int index)
    {
        return _children[index];
    }
        
    /// <summary>
    /// A read-only view over the live list, so it reflects later adds and removes.
    /// </summary>
    [Browsable(false)] [McxObjIgnore] 
    public IReadOnlyCollection<SceneGraphNode> Children => _children.AsReadOnly();

    /// <summary>
    /// Direct children first, then each child's descendants in child order. Unlike NodeList, this
    /// node is excluded.
    /// </summary>
    [Browsable(false)] [McxObjIgnore] 
    public IReadOnlyCollection<SceneGraphNode> ChildrenRecursive
    {
        get
        {
            var tmp = new List<SceneGraphNode>();

            tmp.AddRange(Children);

            foreach (var child in Children)
            {
                tmp.AddRange(child.ChildrenRecursive);
            }

            return tmp.AsReadOnly();
        }
    }
        
    /// <summary>
    /// A direct child qualifies if it is content with the given representation, has such content
    /// somewhere below, or, with allowEmpty, has no content in its whole subtree.
    /// </summary>
    public IReadOnlyCollection<SceneGraphNode> ChildrenWithRepresentation(NodeRepresentation representation, bool allowEmpty)
    {
        var list = new List<SceneGraphNode>();

        foreach (var child in _children)
        {
            if (child is SceneGraphNodeContent nodeCont && nodeCont.Representation == representation || 
                child.HasChildrenWithRepresentation(representation, allowEmpty) || 
                (allowEmpty && !child.HasContentTree()))
            {
                list.Add(child);
            }
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// The first branch needs the Lod match and the representation on the same child. The fallback
    /// checks descendants for the representation and for the Lod separately, so two different
    /// descendants can satisfy it.
    /// </summary>
    public IReadOnlyCollection<SceneGraphNode> ChildrenWithLodAndRepresentation(int lod, NodeRepresentation representation, bool allowEmpty)
    {
        var list = new List<SceneGraphNode>();

        foreach (var child in _children)
        {
            if (child.Lod == lod && child is SceneGraphNodeContent nodeCont && nodeCont.Representation == representation ||
                (allowEmpty && !child.HasContentTree()))
            {
                list.Add(child);
            }
            else if (child.HasChildrenWithRepresentation(representation, allowEmpty) && child.HasChildrenWithLod(lod))
            {
                list.Add(child);
            }
        }

        return list.AsReadOnly();
    }

    /// <summary>
    /// Looks only at descendants, not this node; with lod = -1, any descendant still at the
    /// starting Lod matches.
    /// </summary>
    public bool HasChildrenWithLod(int lod)
    {
        foreach (var child in _children)
        {
            if (child.Lod == lod || child.HasChildrenWithLod(lod))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Applies the same test as ChildrenWithRepresentation, recursively, and returns on the first
    /// matching descendant.
    /// </summary>
    public bool HasChildrenWithRepresentation(NodeRepresentation representation, bool allowEmpty = false)
    {
        foreach (var child in _children)
        {
            if (child is SceneGraphNodeContent nodeCont && nodeCont.Representation == representation ||
                (allowEmpty && !child.HasContentTree()) ||
                child.HasChildrenWithRepresentation(representation, allowEmpty))
            {
                return true;
            }
        }

        return false;
    }
        
    /// <summary>
    /// Compares each pair of direct children. A later duplicate hands its children to the earlier
    /// one and is dropped, then the survivors are merged recursively, so grandchildren gathered
    /// from several duplicates are merged as well.
    /// </summary>
    public void MergeDuplicateChildren()
    {
        for (var i = 0; i < _children.Count; i++)
        {
            var child = _children[i];

            for (int x = i + 1; x < _children.Count; x++)
            {
                var child2 = _children[x];

                if (child.IsDuplicate(child2))
                {
                    foreach (var sceneGraphNode in child2._children)
                    {
                        child.AddChild(sceneGraphNode);
                    }
                        
                    _children.Remove(child2);
                    // After a removal the list has shifted left, so x steps back to test the
                    // element now at that index. For [A, B, C] with C a duplicate of A, C is
                    // merged and removed at x = 2, x becomes 1, and the loop ends.
                    x--;
                }
            }
        }

        foreach (var child in _children)
        {
            child.MergeDuplicateChildren();
        }
    }

    public void ScaleNode(double scale)
    {
        ScaleNodeTranslations(scale);

        foreach (var child in _children)
        {
            child.ScaleNode(scale);
        }
    }

    /// <summary>
    /// Only translations change. A static translation (1, 2, 3) scaled by 10 becomes (10, 20, 30)
    /// and is written back with SetTranslation, and animations scale only their translation keys.
    /// </summary>
    protected virtual void ScaleNodeTranslations(double scale)
    {
        foreach (var trans in TransformItems)
        {
            if (trans is Transformation transitem)
            {
                var trans1 = transitem.GetTranslation();
                trans1.X *= scale;
                trans1.Y *= scale;
                trans1.Z *= scale;
                transitem.SetTranslation(trans1.X, trans1.Y, trans1.Z);
            }
            else if (trans is Animation animation)
            {
                var anim = animation;

                foreach (var animKey in anim.Keys.OfType<AnimationKeyTranslation>())
                {
                    animKey.Scale(scale);
                }
            }
        }
    }

    /// <summary>
    /// Compares only the node's own settings, never its name or children. Null and empty conditions
    /// count as equal, because the comparison runs only when one side is non-empty. Nodes with
    /// content never match, and transform items must match one by one in order.
    /// </summary>
    public bool IsDuplicate(SceneGraphNode s)
    {
        if (Lod != s.Lod || EmptyLod != s.EmptyLod)
        {
            return false;
        }

        if ((!string.IsNullOrEmpty(VisibilityCondition) || !string.IsNullOrEmpty(s.VisibilityCondition)) && VisibilityCondition != s.VisibilityCondition)
        {
            return false;
        }

        if ((!string.IsNullOrEmpty(MouseRectangle) || !string.IsNullOrEmpty(s.MouseRectangle)) && MouseRectangle != s.MouseRectangle)
        {
            return false;
        }

        if (HasContent() || s.HasContent())
        {
            return false;
        }

        if (TransformItems.Count == s.TransformItems.Count)
        {
            for (var i = 0; i < TransformItems.Count; ++i)
            {
                if (!TransformItems[i].Equals(s.TransformItems[i]))
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the first index of an animation of that type, or -1.
    /// </summary>
    private int GetAnimationIndex(AnimationType animationType)
    {
        for (var i = 0; i < TransformItems.Count; i++)
        {
            if (TransformItems[i] is Animation anim && anim.Type == animationType)
            {
                return i;
            }
        }
            
        return -1;
    }
        
    /// <summary>
    /// Moves (and duplicates) translation animation above transformation in transform stack to avoid incorrect transformations when exporting to dae/other.
    /// </summary>
    public SceneGraphNode OrderTransformationsAndAnimations()
    {
        var translationAnimationIndex = GetAnimationIndex(AnimationType.Position);
        var rotationAnimationIndex = GetAnimationIndex(AnimationType.Rotation);
            
        // Removing the position animation shifts the rotation animation left by one, so inserting
        // at its old index puts the position animation just after it: [T, Pos, Rot] becomes [T,
        // Rot, Pos]. rotationAnimationIndex is stale afterwards, but below it is only compared
        // with -1.
        if (translationAnimationIndex < rotationAnimationIndex && translationAnimationIndex != -1 && rotationAnimationIndex != -1)
        {
            var animationToMove = TransformItems[translationAnimationIndex];

            TransformItems.RemoveAt(translationAnimationIndex);
            TransformItems.Insert(rotationAnimationIndex, animationToMove);
        }
            
        // Runs only when a rotation animation exists and item 0 is a Transformation, so item 1
        // exists as well.
        if (rotationAnimationIndex != -1 && TransformItems[0] is Transformation firstTransformation && !firstTransformation.Matrix.SubMatrix(3, 3).IsIdentityMatrix())
        {
            // The new node gets a translation-only copy of item 0 followed by item 1. It is only
            // returned and is not attached to any parent here.
            var transformationNode = new SceneGraphNode();

            var transAfter = new Transformation();

            var transBefore = (Transformation)TransformItems[0];

            // The translation is read before item 0 is zeroed below; reversing these steps would
            // give the new node a zero translation.
            transAfter.SetTranslation(transBefore.GetTranslation());

            transformationNode.TransformItems.Add(transAfter);
            transformationNode.TransformItems.Add(TransformItems[1]);

            // Item 1 moves to the new node, so this node keeps item 0 with its rotation part and
            // no translation.
            TransformItems.RemoveAt(1);

            transBefore.SetTranslation(0, 0, 0);

            return transformationNode;
        }

        return null;
    }

    public void AddTransformCgf()
    {
        // Rotation for Cgf - see comment at OutputCgfFile.
        var rot = new Transformation();
        // The rows (0,1,0), (1,0,0), (0,0,1) exchange the first two axes and keep the third.
        rot.SetRotation(0, 1, 0,
            1, 0, 0,
            0, 0, 1);
        TransformItems.Add(rot);
    }

    /// <summary>
    /// Appends to the end of the stack. In each case the to and from matrices are transposes, so
    /// one undoes the other, and the YUp to matrix equals the YDown from matrix. RightHandedZUp
    /// appends a Transformation with no rotation set.
    /// </summary>
    public void AddTransform(UpAxis upAxis, bool to = true)
    {
        var rot = new Transformation();

        switch (upAxis)
        {
            case UpAxis.RightHandedYUp:
                if (to)
                    rot.SetRotation(1, 0, 0,
                        0, 0, 1,
                        0, -1, 0);
                else
                    rot.SetRotation(1, 0, 0,
                        0, 0, -1,
                        0, 1, 0);
                TransformItems.Add(rot);
                break;
            case UpAxis.LeftHandedYDown:
                if (to)
                    rot.SetRotation(1, 0, 0,
                        0, 0, -1,
                        0, 1, 0);
                else
                    rot.SetRotation(1, 0, 0,
                        0, 0, 1,
                        0, -1, 0);
                TransformItems.Add(rot);
                break;
            case UpAxis.RightHandedZUp:
                TransformItems.Add(rot);
                break;
            default:
                // Any other UpAxis value throws NotSupportedException.
                throw new NotSupportedException($"upAxis {upAxis} is not supported");
        }
    }
        
    /// <summary>
    /// Swaps the second and third axes without a sign change, unlike the RightHandedYUp case of
    /// AddTransform.
    /// </summary>
    public void AddTransformForYAxisUp()
    {
        var rot = new Transformation();
        rot.SetRotation(1, 0, 0,
            0, 0, 1,
            0, 1, 0);
        TransformItems.Add(rot);
    }

    /// <summary>
    /// Climbs only while ancestors are Bone nodes, so the first non-Bone ancestor ends the search
    /// even if a Bone with that index lies above it. The bone argument itself is not checked.
    /// </summary>
    public static bool HasParentBone(SceneGraphNode bone, int index)
    {
        if (bone.Parent is Bone node)
        {
            if (node.Index == index)
            {
                return true;
            }

            return HasParentBone(node, index);
        }

        return false;
    }

    /// <summary>
    /// The base node only forwards the offset to its children.
    /// </summary>
    public virtual void ReNumberBones(int offset)
    {
        foreach (var bone in _children)
        {
            bone.ReNumberBones(offset);
        }
    }

    /// <summary>
    /// An empty stack receives a clone of trans; otherwise only the first item is changed.
    /// </summary>
    private void ApplyTransformation(Transformation trans)
    {
        if (TransformItems.Count == 0)
        {
            TransformItems.Add(trans.Clone());
        }
        else
        {
            TransformItems[0].ApplyTransformation(trans);
        }
    }
        
    /// <summary>
    /// Checks only direct children, and any non-null value counts, including an empty string,
    /// unlike the check in IsDuplicate.
    /// </summary>
    public bool ChildrenHaveVisibilityCondition()
    {
        return _children.Any(child => child.VisibilityCondition != null);
    }
        
    public bool ChildrenHaveMouseRectangle()
    {
        return _children.Any(child => child.MouseRectangle != null);
    }
        
    public bool ChildrenHaveContent()
    {
        foreach (var child in _children)
        {
            if (child.HasContent())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True when node is anywhere below this one, not only a direct child.
    /// </summary>
    public bool IsChildOf(SceneGraphNode node)
    {
        if (Children.Contains(node))
        {
            return true;
        }

        foreach (var child in Children)
        {
            if (child.IsChildOf(node))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Applies trans to this node's items after transIndex (all of them for the default -1, or
    /// items 2 and 3 of four for transIndex 1) and, through ApplyTransformation, to each direct
    /// child's first item. Grandchildren are not visited.
    /// </summary>
    public virtual void ApplyTransformationNodeChildren(Transformation trans, int transIndex = -1)
    {
        for (var i = transIndex + 1; i < TransformItems.Count; i++)
        {
            TransformItems[i].ApplyTransformation(trans);
        }
            
        foreach (var child in Children)
        {
            child.ApplyTransformation(trans);
        }
    }
}
