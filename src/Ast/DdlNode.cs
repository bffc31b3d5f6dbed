using Dax.Analyzer.Ast.Visitor;
using Dax.Analyzer.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AnalysisServices.Tabular;

namespace Dax.Analyzer.Ast
{
	/// <summary>
	/// Specifies a command that contains Data Definition Language (DDL) statements for creating, modifying, or deleting user-defined objects, 
	/// such as tables, hierarchies, and relationships, within a database, like the SQL Server Analysis Services (SSAS) Tabular 2022 database. 
	/// This is used in conjunction with batch refresh operations to define and manage the data model objects that are being processed.
	/// </summary>
	public class DdlNode : DaxNode<DaxParser.DdlExprContext>
	{
		/// <summary>
		/// Case-insensitive, so table names differing only in letter case count as the same table.
		/// </summary>
		internal HashSet<string> DdlTables = new(StringComparer.OrdinalIgnoreCase);
		public override bool IsLeaf { get => false; }

		public List<DdlObjectNode> Objects { get => Visitor.DdlObjects; }
		public override IEnumerable<DaxBaseNode> Children { get => Objects; }

		/// <summary>
		/// Runs in three passes: every declaration is visited before any expression is analyzed, so
		/// an expression can refer to an object declared after it.
		/// </summary>
		internal override void Accept(DaxVisitor visitor, DaxParser.DdlExprContext context)
		{
			// Visit objects
			foreach (DaxParser.DdlObjDefinitionContext objDef in context.ddlObjDefinition().Where(objDef => objDef.Start.Type == 9))
			{
				DdlObjectNode objectNode = Visitor.Visit<DaxParser.DdlObjDefinitionContext, DdlObjectNode>(objDef);
				Objects.Add(objectNode);
			}

			// Visit tables
			foreach (DaxParser.DdlObjDefinitionContext objDef in context.ddlObjDefinition().Where(objDef => objDef.Start.Type != 9))
			{
				DdlObjectNode objectNode;

				// Token type 12 starts a user function definition, which needs its own node type.
				if (objDef.Start.Type == 12)
				{
					objectNode = Visitor.Visit<DaxParser.DdlObjDefinitionContext, DdlUdfNode>(objDef);
				}
				else
				{
					objectNode = Visitor.Visit<DaxParser.DdlObjDefinitionContext, DdlObjectNode>(objDef);
				}
				Objects.Add(objectNode);
			}

			// Accept DDL object expressions
			foreach (DdlObjectNode objectNode in Objects)
			{
				// The measure flag is set only while this object's expression and properties are
				// analyzed and is cleared right after.
				if (objectNode.ObjectType == ObjectType.Measure)
				{
					Visitor.Settings.MeasureSelectionObject = true;
				}

				// Pushed so that nodes built during expression analysis see this object as their
				// enclosing node; the pop must match.
				Visitor.NodeStack.Push(objectNode);

				(objectNode).AcceptExpression();

				foreach ((_, DdlObjectPropertyNode property) in objectNode.Properties)
				{
					property.AcceptExpressionProperty();
				}

				Visitor.NodeStack.Pop();

				if (objectNode.ObjectType == ObjectType.Measure)
				{
					Visitor.Settings.MeasureSelectionObject = false;
				}
			}
		}
	}
}
