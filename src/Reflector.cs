/*
 * Builds a tree describing the public instance members reachable from a sample object, keyed by
 * member name or by an array index such as "[1,2]". GetTypePath walks the object graph depth-first
 * with a stack of (value, dotted path) pairs. For each member or element it creates a
 * TypeInspectionData, then passes the dotted path to GetInspectionData to find the node that
 * should own it. Members whose type passes checkPrimitive are leaves; other values are pushed and
 * walked later at their own path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections;
using DaldeDor.UI.Descriptors.Dynamic;
using DaldeDor.UI.Utilities;


/// <summary>
/// One node of the tree GetTypePath builds, holding the member's type, the type of the object that
/// holds it, and its full dotted path from the sample root.
/// </summary>
public class TypeInspectionData
{
    public bool isPrimitve { get; set; } = false;
    public Type TargetType { get; set; }= null;
    public Type PropertyType { get; set; }= null;
    public string PropertyPath { get; set; } = string.Empty;
    /// <summary>
    /// Last path segment, so an array element at "Items.[0]" gives "[0]" and a top-level member
    /// gives its own name.
    /// </summary>
    public string PropertyName => PropertyPath?.Split('.').Last() ?? string.Empty;
    public int[]? Indices { get; set; } = null;
    /// <summary>
    /// Holds the parent node's Childrens dictionary, not the parent node itself, and stays null for
    /// entries stored directly in the top-level result.
    /// </summary>
    public Dictionary<string, TypeInspectionData>? Parent { get; set; } = null;
    public Dictionary<string, TypeInspectionData> Childrens { get; set; } = new Dictionary<string, TypeInspectionData>();
    public void SetParent(TypeInspectionData parent)
    {
        this.Parent = parent.Childrens;
    }

  
    
}

/// <summary>
/// Depth counts the dotted segments descended before the lookup ended; Result is false when a
/// segment was not found.
/// </summary>
public record InspectionParent(int Depth, TypeInspectionData? Value, bool Result);

namespace DaldeDor.UI
{
    public static class TypeInspector
    {
        private const BindingFlags publicInstance = BindingFlags.Instance | BindingFlags.Public;
        
        /// <summary>
        /// Returns the node that owns the last segment of a dotted path by descending through
        /// Childrens one segment at a time. For "A.B.C" it finds A in dataSet and B among A's
        /// children, then returns B at depth 2 without checking that C exists. A path with no dot
        /// and no prev returns that name's own top-level entry, if there is one.
        /// </summary>
        private static InspectionParent GetInspectionData(Dictionary<string, TypeInspectionData> dataSet, string propertyName, TypeInspectionData? prev, int depth)
        {
            var idx = propertyName.IndexOf('.');
            if (idx == -1)
            {
                if (prev != null)
                {
                    return new InspectionParent(depth, prev, true);
                }
                if (dataSet.TryGetValue(propertyName, out var childContent))
                {
                    return new InspectionParent(depth, childContent, true);
                }
                return new InspectionParent(depth, null, false);
            }
            var key = propertyName.Substring(0, idx);
            if (dataSet.TryGetValue(key, out var content))
            {
                return GetInspectionData(content.Childrens, propertyName.Substring(idx + 1, propertyName.Length - idx - 1), content, depth + 1);
            }
            return new InspectionParent(depth, null, false);

        }
        
        public static Dictionary<string, TypeInspectionData> GetTypePath(object sample)
        {
            Dictionary<string, TypeInspectionData> result = new();
            if (sample == null) return result;

            Stack<(object value, string path)> nodesToVisit = new();
            nodesToVisit.Push((sample, ""));
            // The path each object was last walked at. The stack finishes a node's subtree before
            // its siblings, so an object met again below that path is a cycle and is not walked.
            Dictionary<object, string> walked = new(ReferenceEqualityComparer.Instance);

            while (nodesToVisit.Count > 0)
            {
                var (value, path) = nodesToVisit.Pop();

                if (value == null)
                    continue;
                // A shared object met again at a path outside its earlier subtree is walked again,
                // so it appears once for each such path.
                if (walked.TryGetValue(value, out var walkedPath) && (walkedPath == "" || path.StartsWith(walkedPath + ".")))
                    continue;
                walked[value] = path;
                // 아이템이 배열인지 확인하고 처리
                if (value is Array arrayValue)
                {
                    var elementType = arrayValue.GetType().GetElementType();

                    // Each index is an int array with one entry per dimension, joined as "[1,2]"
                    // for a two-dimensional array.
                    foreach (var index in arrayValue.Indices())
                    {
                        var k = "[" + string.Join(',', index) + "]";
                        
                        var keyPath = String.IsNullOrEmpty(path) ? k : 
                            path + "." + k;
                        
                        var add = new TypeInspectionData()
                        {
                            TargetType = value.GetType(),
                            isPrimitve = elementType.checkPrimitive(),
                            PropertyType = elementType,
                            PropertyPath = keyPath,
                            Indices = index
                        };
                        
                        // For "Items.[0]" this resolves to the Items node, so the element is
                        // stored in its Childrens under "[0]"; a root array's "[0]" has no owner
                        // and goes into the top-level result.
                        var inspectionResult = GetInspectionData(result, keyPath, null, 0);
                        
                        if (inspectionResult is { Result: true, Value: not null } )
                        {
                            add.SetParent(inspectionResult.Value);
                            inspectionResult.Value.Childrens[k] = add;
                        }
                        else
                        {
                            result[k] = add;
                        }
                        
                        if(!add.isPrimitve)
                        {
                            // Null elements are still pushed and are dropped when popped.
                            var elementValue = arrayValue.GetValue(index);
                            nodesToVisit.Push((elementValue, keyPath));
                        }
                    }
                }
                // 아이템이 클래스인지 확인하고 처리
                else
                {
                    Type? type = value.GetType();
                    // 배열이면 arrayType으로 바꿔줌.
                    if (type.IsArray)
                    {
                        // Never reached, because arrays are handled by the branch above. It is
                        // kept so that type always names a non-array type.
                        type = type.GetElementType();
                    }

                    if (type is not null)
                    {
                        // Indexers take arguments, so they are no members to walk.
                        foreach (var propertyItem in type.GetPropertyMembers(publicInstance).Where(m => m is not PropertyInfo p || p.GetIndexParameters().Length == 0))
                        {
                            // Type used for the primitive check and for PropertyType; the member's
                            // value is read only when that check fails.
                            Type propertyType = propertyItem.GetActualType();
                            // 이 프로퍼티의 경로
                            string keyPath = String.IsNullOrEmpty(path) 
                                ? propertyItem.Name 
                                : path + "." + propertyItem.Name;
                            
                            var isPropertyPrimitive = propertyType.checkPrimitive();
                            
                            // TargetType is the runtime type of the object that owns the member,
                            // which may differ from the type recorded at the parent's path.
                            var add = new TypeInspectionData()
                            {
                                TargetType = value.GetType(),
                                isPrimitve = isPropertyPrimitive,
                                PropertyType = propertyType, 
                                PropertyPath = keyPath
                            };
                            
                            var inspectionResult = GetInspectionData(result, keyPath, null, 0);
                            if (inspectionResult is { Result: true, Value: not null })
                            {
                                add.SetParent(inspectionResult.Value);
                                inspectionResult.Value.Childrens[propertyItem.Name] = add;
                            }
                            else
                            {
                                result[propertyItem.Name] = add;
                            }
                            

                            // Non-primitive values are pushed with this member's path, so their
                            // own members are stored beneath this node later.
                            if (!add.isPrimitve)
                            {
                                var objValue = propertyItem.GetValue(value);
                                nodesToVisit.Push((objValue, keyPath));
                            }
                        }
                    }
                }
            }
            // Top-level entries are the sample's own members, or its elements when the sample is
            // an array; deeper entries are reached through Childrens.
            return result;
        }


        
    }
}
