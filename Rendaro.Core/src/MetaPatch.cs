/*
 * Wraps a Patch in a tree node that exposes the patch's fields and properties through
 * reflection-built FieldAndPropWrapper accessors. Constructing a node with a parent adds it to
 * that parent's children, so the tree is built by construction. RootPath joins the non-blank
 * member names from the root down. FindDescendantByPath walks the tree by member name and may end
 * on a matching member. Persisted members are those marked PersistAttribute plus the ones later
 * given to RegisterBoundProperties, and ToDto captures their current values together with the root
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Rendaro.HostObjects;
using Rendaro.Persistence;
using System.Reflection;
using Fasterflect;

namespace Rendaro {
    internal class MetaPatch : IDisposable {
        private readonly List<MetaPatch> _children = new List<MetaPatch>();
        /// <summary>
        /// Stays empty until RegisterBoundProperties replaces it; later calls overwrite rather than
        /// merge.
        /// </summary>
        private IEnumerable<FieldAndPropWrapper> _boundProperties = new FieldAndPropWrapper[] { };
        private readonly IEnumerable<FieldAndPropWrapper> _explicitPersistProperties;

        public MetaPatch(Patch patch, string memberName, MetaPatch parent) {
            Patch = patch;
            Parent = parent;
            // A null name becomes empty, which RootPath skips when joining.
            MemberName = memberName ?? String.Empty;
            if (parent != null) {
                // The node joins the parent before its members are built, so it stays in Children
                // even if the reflection or attribute lookup below throws.
                parent.AddChild(this);
            }
            Members = CreateMembers();
            _explicitPersistProperties = Members.Where(it => it.Persist).ToList();
            // Single throws unless the patch's own class (inherit is false) carries exactly one
            // PatchMetadataAttribute.
            EnsembleFileName = patch.GetType().GetCustomAttributes(false).OfType<PatchMetadataAttribute>().Single().EnsembleFileName;
        }

        public Patch Patch { get; private set; }
        public string MemberName { get; private set; }
        public string EnsembleFileName { get; private set; }
        public MetaPatch Parent { get; private set; }
        public Control PatchControl { get; set; }
        public IEnumerable<FieldAndPropWrapper> Members { get; private set; }
        /// <summary>
        /// Returns a copy, so callers can enumerate while children are being added.
        /// </summary>
        public IEnumerable<MetaPatch> Children { get { return _children.ToList(); } }

        public IEnumerable<FieldAndPropWrapper> PersistProperties {
            // Distinct uses the same equality as Members.Contains in RegisterBoundProperties, so a
            // member that is both persisted and bound is listed once.
            get { return _explicitPersistProperties.Concat(_boundProperties).Distinct().ToList(); }
        }

        public string RootPath {
            get {
                var result = String.Empty;
                var parent = this;
                do {
                    // Walks from this node up to the root, prefixing each non-blank name. Example:
                    // root "", child "synth", grandchild "osc" gives "osc", then "synth.osc", and
                    // the blank root is skipped.
                    if (String.IsNullOrWhiteSpace(result)) {
                        result = parent.MemberName;
                    } else if (!String.IsNullOrWhiteSpace(parent.MemberName)) {
                        result = parent.MemberName + "." + result;
                    }
                    parent = parent.Parent;
                } while (parent != null);
                return result;
            }
        }

        /// <summary>
        /// Non-public instance fields include compiler-generated backing fields of auto-properties,
        /// so those appear next to their properties.
        /// </summary>
        private IEnumerable<FieldAndPropWrapper> CreateMembers() {
            IEnumerable<FieldAndPropWrapper> fields = Patch.GetType()
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(it => new FieldAndPropWrapper(
                    memberName: it.Name,
                    memberType: it.FieldType,
                    persist: it.HasAttribute<PersistAttribute>(),
                    getValueMethod: index => it.FieldType.IsArray && index.HasValue ? ((Array)it.Get(Patch)).GetValue(index.Value) : it.Get(Patch),
                    setValueMethod: (value, index) => {
                        // An indexed write stores into the existing array without converting the
                        // value.
                        if (index.HasValue) {
                            ((Array)it.Get(Patch)).SetValue(value, index.Value);
                        } else {
                            // Converts values of another type, such as a double 0.5 into a float
                            // for a float field; ChangeType throws if no conversion exists.
                            if (!it.FieldType.IsInstanceOfType(value)) {
                                value = Convert.ChangeType(value, it.FieldType);
                            }
                            it.Set(Patch, value);
                        }
                    }
                ));

            IEnumerable<FieldAndPropWrapper> properties = Patch.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Select(it => new FieldAndPropWrapper(
                    memberName: it.Name,
                    memberType: it.PropertyType,
                    persist: it.HasAttribute<PersistAttribute>(),
                    getValueMethod: it.GetGetMethod(true) != null ? (Func<int?, object>)(index => it.Get(Patch)) : (index => null),
                    setValueMethod: it.GetSetMethod(true) != null ? (Action<object, int?>)((value, index) => {
                        if (!it.PropertyType.IsInstanceOfType(value)) {
                            value = Convert.ChangeType(value, it.PropertyType);
                        }
                        it.Set(Patch, value);
                    }) : ((value, index) => { })
                ));
            return fields.Concat(properties).ToList();
        }

        private void AddChild(MetaPatch child) {
            _children.Add(child);
        }

        public void Dispose() {
            Patch.Dispose();
        }

        public T FindDescendantByPath<T>(string path) where T : class {
            var error = "Could not find code target for path: " + path;
            // Empty segments are dropped, so "a..b" matches "a.b"; an empty path has no parts and
            // reaches the final throw.
            var pathParts = path.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            var currentMetaPatch = this;
            for (var i = 0; i < pathParts.Length; i++) {
                var isLast = i == pathParts.Length - 1;
                var step = pathParts[i];
                var parent = currentMetaPatch;
                // Child node names are checked first; members are tried only when no child
                // matches.
                currentMetaPatch = currentMetaPatch.Children.FirstOrDefault(it => it.MemberName == step);
                if (currentMetaPatch == null) {
                    // A member match can only end the path; a member match on an earlier step
                    // throws.
                    var partCandidate = parent.Members.FirstOrDefault(it => it.BindingMatches(step));
                    if (partCandidate is T) {
                        if (isLast) {
                            return partCandidate as T;
                        }
                    }
                    throw new Exception(error);
                }
                if (isLast) {
                    if (currentMetaPatch is T) {
                        return currentMetaPatch as T;
                    }
                    throw new Exception(error);
                }
            }
            throw new Exception(error);
        }

        public void RegisterBoundProperties(IEnumerable<FieldAndPropWrapper> boundProperties) {
            // Keeps only wrappers that belong to this patch and are not actions, so actions are
            // never persisted.
            _boundProperties = boundProperties
                .Where(it => Members.Contains(it))
                .Where(it => !it.IsAction)
                .ToList();
        }

        /// <summary>
        /// Values are read with a null index, so an array field is persisted as its whole array.
        /// </summary>
        public PatchDto ToDto() {
            return new PatchDto {
                RootPath = RootPath,
                Properties = PersistProperties.Select(it => new PropertyDto(it.MemberName, it.GetValueMethod(null))).ToList()
            };
        }

    }
}
