// Stand-in for the host's data model (torneTec.HostCoreServer and HWSystem.DataStorage): named nodes
// and values with tags and parents, the differences between two elements, the framework's data
// nodes, and the working-model types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.HostCoreServer
{
    public enum DifferenceKind { Delete, Insert, Update }

    public interface IConsistentElement
    {
        string Name { get; }
        IConsistentElement Parent { get; }
        IDictionary<string, object> Tags { get; }
        IElementDiff<IConsistentElement> GetElementDiffTo(IConsistentElement other);
    }

    public interface IConsistentNode : IConsistentElement, IEnumerable<IConsistentElement>
    {
        IConsistentElement this[string name] { get; }
        bool Contains(string name);
        bool TryGetNode(string name, out IConsistentNode node);
    }

    public interface IConsistentValue : IConsistentElement
    {
        object Value { get; }
    }

    public interface IElementDiff<T> : IEnumerable<IElementDiff<T>>
    {
        int Count { get; }
        DifferenceKind Difference { get; }
        T OldElement { get; }
        T NewElement { get; }
    }

    public abstract class ConsistentElement : IConsistentElement
    {
        protected ConsistentElement(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public IConsistentElement Parent { get; internal set; }
        public IDictionary<string, object> Tags { get; } = new Dictionary<string, object>();

        /// <summary>Null when the two elements are equal; else the differences, nested as the nodes are.</summary>
        public abstract IElementDiff<IConsistentElement> GetElementDiffTo(IConsistentElement other);
    }

    public class ConsistentValue : ConsistentElement, IConsistentValue
    {
        public ConsistentValue(string name, object value) : base(name)
        {
            Value = value;
        }

        public object Value { get; set; }

        public override IElementDiff<IConsistentElement> GetElementDiffTo(IConsistentElement other) =>
            other is IConsistentValue value && ValueEquals(Value, value.Value) ? null : new ElementDiff(DifferenceKind.Update, this, other);

        private static bool ValueEquals(object a, object b)
        {
            if (a is IEnumerable x && b is IEnumerable y && !(a is string) && !(b is string))
            {
                return x.Cast<object>().SequenceEqual(y.Cast<object>());
            }
            return Equals(a, b);
        }
    }

    public class ConsistentNode : ConsistentElement, IConsistentNode
    {
        private readonly List<IConsistentElement> elements = new List<IConsistentElement>();

        public ConsistentNode(string name) : base(name) { }

        public IConsistentElement this[string name] => elements.FirstOrDefault(e => e.Name == name);

        public bool Contains(string name) => this[name] != null;

        public bool TryGetNode(string name, out IConsistentNode node)
        {
            node = this[name] as IConsistentNode;
            return node != null;
        }

        /// <summary>Adds the element, replacing one of the same name, and returns it.</summary>
        public T Set<T>(T element) where T : ConsistentElement
        {
            Remove(element.Name);
            element.Parent = this;
            elements.Add(element);
            return element;
        }

        public void Remove(string name) => elements.RemoveAll(e => e.Name == name);

        public override IElementDiff<IConsistentElement> GetElementDiffTo(IConsistentElement other)
        {
            if (!(other is IConsistentNode node))
            {
                return new ElementDiff(DifferenceKind.Update, this, other);
            }

            var diff = new ElementDiff(DifferenceKind.Update, this, other);
            foreach (IConsistentElement element in elements)
            {
                IConsistentElement counterpart = node[element.Name];
                IElementDiff<IConsistentElement> child = counterpart == null
                    ? new ElementDiff(DifferenceKind.Delete, element, null)
                    : element.GetElementDiffTo(counterpart);
                if (child != null)
                {
                    diff.Children.Add(child);
                }
            }
            foreach (IConsistentElement element in node.Where(e => !Contains(e.Name)))
            {
                diff.Children.Add(new ElementDiff(DifferenceKind.Insert, null, element));
            }
            return diff.Count == 0 ? null : diff;
        }

        public IEnumerator<IConsistentElement> GetEnumerator() => elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementDiff : IElementDiff<IConsistentElement>
    {
        public ElementDiff(DifferenceKind difference, IConsistentElement oldElement, IConsistentElement newElement)
        {
            Difference = difference;
            OldElement = oldElement;
            NewElement = newElement;
        }

        public List<IElementDiff<IConsistentElement>> Children { get; } = new List<IElementDiff<IConsistentElement>>();
        public int Count => Children.Count;
        public DifferenceKind Difference { get; }
        public IConsistentElement OldElement { get; }
        public IConsistentElement NewElement { get; }

        public IEnumerator<IElementDiff<IConsistentElement>> GetEnumerator() => Children.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IWorkingElement
    {
        string Name { get; }
        IWorkingElement Parent { get; }
    }

    public interface IWorkingNode : IWorkingElement { }

    public interface IWorkingValue { }
}

namespace torneTec.HostCoreServer.HWSystem.DataStorage
{
    using torneTec.HostCoreServer.HWSystem.Frame;

    public interface IDataModelNode
    {
        IConsistentNode ConsistentNode { get; }
    }

    /// <summary>A framework data node that carries a data-model node.</summary>
    public class DataModelNode : INode, IDataModelNode
    {
        public DataModelNode(IConsistentNode node)
        {
            ConsistentNode = node;
        }

        public IConsistentNode ConsistentNode { get; }
    }

    public class DataNodeCreator
    {
        public INode CreateNode(IConsistentNode node) => node == null ? null : new DataModelNode(node);
    }
}
