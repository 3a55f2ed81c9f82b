/*
 * Reads the three model files embedded in the model assembly as XML. For every class carrying
 * EdmEntityTypeAttribute, it follows the chain from the conceptual entity to its entity set, its
 * mapping fragment and its store table, comparing each step with the class's attributes. The fixed
 * counts of 12 entity types and 14 relationships make the tests fail when a class or an
 * association is added without updating them.
 */
using System;
using System.Collections.Generic;
using System.Data.Objects.DataClasses;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using DeliveryMaster.DataModel;
using Xunit;

namespace DeliveryMaster.Tests
{
    /// <summary>
    /// EF4 metadata cannot be loaded under Mono, so the embedded model files are checked against the
    /// Edm attributes of the entity classes.
    /// </summary>
    public class ModelMetadataTests
    {
        /// <summary>
        /// All entity classes and the embedded csdl, ssdl and msl resources are taken from this one
        /// assembly.
        /// </summary>
        private static readonly Assembly Model = typeof(DeliveryMasterModelContainer).Assembly;

        /// <summary>
        /// Resources are looked up by their full manifest name, so a wrong name gives a null stream
        /// and fails at the assert, before any parsing.
        /// </summary>
        private static XElement Load(string name)
        {
            using (var stream = Model.GetManifestResourceStream(name))
            {
                Assert.NotNull(stream);
                return XDocument.Load(stream).Root;
            }
        }

        private static IEnumerable<XElement> All(XElement root, string name)
        {
            // Matching on LocalName lets the lookups work whatever XML namespace the model files
            // declare.
            return root.Descendants().Where(e => e.Name.LocalName == name);
        }

        private static IEnumerable<Type> EntityTypes()
        {
            // Passing false for inherit means only attributes declared on the class itself count.
            return Model.GetTypes().Where(t => t.GetCustomAttributes(typeof(EdmEntityTypeAttribute), false).Length > 0);
        }

        [Fact]
        public void EveryScalarPropertyIsModelledStoredAndMapped()
        {
            XElement csdl = Load("DeliveryMasterModel.csdl");
            XElement ssdl = Load("DeliveryMasterModel.ssdl");
            XElement msl = Load("DeliveryMasterModel.msl");
            Assert.Equal(12, EntityTypes().Count());

            foreach (Type type in EntityTypes())
            {
                // Each Single makes a missing or duplicated entity, set or fragment fail the test,
                // not only a wrong value.
                XElement entity = All(csdl, "EntityType").Single(e => (string)e.Attribute("Name") == type.Name);
                string set = (string)All(csdl, "EntitySet").Single(e => (string)e.Attribute("EntityType") == "DeliveryMasterModel." + type.Name).Attribute("Name");
                // The fragment is found through its parent's TypeName, written as
                // IsTypeOf(DeliveryMasterModel.<type>). Its StoreEntitySet is then matched against
                // the name of a store EntityType, so the store set and its type must share a name.
                XElement fragment = All(msl, "MappingFragment").Single(e => (string)e.Parent.Attribute("TypeName") == "IsTypeOf(DeliveryMasterModel." + type.Name + ")");
                XElement table = All(ssdl, "EntityType").Single(e => (string)e.Attribute("Name") == (string)fragment.Attribute("StoreEntitySet"));
                // fragment.Parent.Parent is the entity set mapping, and its Name must equal the
                // set found in the conceptual model.
                Assert.True(set == (string)fragment.Parent.Parent.Attribute("Name"), type.Name);

                var scalars = type.GetProperties()
                    .Select(p => new { Property = p, Edm = (EdmScalarPropertyAttribute)p.GetCustomAttributes(typeof(EdmScalarPropertyAttribute), false).FirstOrDefault() })
                    .Where(p => p.Edm != null).ToList();
                // Comparing the counts catches a csdl property that the class lacks, which the
                // loop over the class's properties alone would miss.
                Assert.True(scalars.Count == entity.Elements().Count(e => e.Name.LocalName == "Property"), type.Name);

                foreach (var scalar in scalars)
                {
                    string where = type.Name + "." + scalar.Property.Name;
                    XElement property = entity.Elements().Single(e => e.Name.LocalName == "Property" && (string)e.Attribute("Name") == scalar.Property.Name);
                    // Nullable types are unwrapped, so an int? property compares as Int32. The CLR
                    // short name must equal the model's Type attribute, for example Int32, String
                    // or DateTime.
                    Type clr = Nullable.GetUnderlyingType(scalar.Property.PropertyType) ?? scalar.Property.PropertyType;
                    Assert.True(clr.Name == (string)property.Attribute("Type"), where);
                    // Casting an absent Nullable attribute to bool throws, so every property must
                    // state it explicitly.
                    Assert.True(scalar.Edm.IsNullable == (bool)property.Attribute("Nullable"), where);
                    // A property must be a key exactly when a PropertyRef in the entity names it;
                    // both directions are checked.
                    Assert.True(scalar.Edm.EntityKeyProperty == entity.Descendants().Any(e => e.Name.LocalName == "PropertyRef" && (string)e.Attribute("Name") == scalar.Property.Name), where);

                    // The mapping gives the column name, which may differ from the property name,
                    // and nullability must agree in the store table too.
                    string column = (string)fragment.Elements().Single(e => (string)e.Attribute("Name") == scalar.Property.Name).Attribute("ColumnName");
                    XElement stored = table.Elements().Single(e => e.Name.LocalName == "Property" && (string)e.Attribute("Name") == column);
                    Assert.True(scalar.Edm.IsNullable == (bool)stored.Attribute("Nullable"), where);
                }
            }
        }

        [Fact]
        public void EveryNavigationPropertyHasItsAssociation()
        {
            XElement csdl = Load("DeliveryMasterModel.csdl");
            // Relationships are declared as assembly-level attributes, so they are read from the
            // assembly, not from the entity types.
            var declared = Model.GetCustomAttributes(typeof(EdmRelationshipAttribute), false).Cast<EdmRelationshipAttribute>().ToList();
            Assert.Equal(14, declared.Count);

            foreach (Type type in EntityTypes())
            {
                foreach (PropertyInfo p in type.GetProperties())
                {
                    var nav = (EdmRelationshipNavigationPropertyAttribute)p.GetCustomAttributes(typeof(EdmRelationshipNavigationPropertyAttribute), false).FirstOrDefault();
                    if (nav == null)
                    {
                        continue;
                    }
                    string where = type.Name + "." + p.Name;
                    // SingleOrDefault throws on a duplicated relationship name, and the next
                    // assert fails on a missing one.
                    EdmRelationshipAttribute relationship = declared.SingleOrDefault(r => r.RelationshipName == nav.RelationshipName);
                    Assert.True(relationship != null, where);
                    Assert.True(relationship.Role1Name == nav.TargetRoleName || relationship.Role2Name == nav.TargetRoleName, where);

                    XElement association = All(csdl, "Association").Single(a => (string)a.Attribute("Name") == nav.RelationshipName);
                    XElement end = association.Elements().Single(e => e.Name.LocalName == "End" && (string)e.Attribute("Role") == nav.TargetRoleName);
                    // A collection navigation property is generic and its element type is the
                    // target, while a reference property is the target itself. Only the generic
                    // case may have multiplicity *.
                    Type target = p.PropertyType.IsGenericType ? p.PropertyType.GetGenericArguments()[0] : p.PropertyType;
                    Assert.True("DeliveryMasterModel." + target.Name == (string)end.Attribute("Type"), where);
                    Assert.True(p.PropertyType.IsGenericType == ((string)end.Attribute("Multiplicity") == "*"), where);
                    // The conceptual NavigationProperty must exist under the same entity, with the
                    // qualified relationship name and the same ToRole.
                    Assert.True(All(csdl, "NavigationProperty").Any(n => (string)n.Parent.Attribute("Name") == type.Name && (string)n.Attribute("Name") == p.Name
                        && (string)n.Attribute("Relationship") == "DeliveryMasterModel." + nav.RelationshipName && (string)n.Attribute("ToRole") == nav.TargetRoleName), where);
                }
            }

            // Associations with a foreign key (or a shared key) carry it in the model and in the attribute.
            foreach (XElement association in All(csdl, "Association"))
            {
                // Single also requires every association in the csdl to have exactly one matching
                // attribute, not only those reached through navigation properties.
                EdmRelationshipAttribute relationship = declared.Single(r => r.RelationshipName == (string)association.Attribute("Name"));
                Assert.Equal(association.Elements().Any(e => e.Name.LocalName == "ReferentialConstraint"), relationship.IsForeignKey);
            }
        }
    }
}
