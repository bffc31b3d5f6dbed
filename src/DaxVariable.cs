/*
 * Models DAX variables and the scopes that hold them. When a variable's result is first read, its
 * expression can be filled in lazily from its declaring node. FlagEffectiveReference spreads a
 * used mark to every variable that its expression refers to. VariableScope collects the variables
 * of one scope, refusing duplicates and, unless allowed, names that clash with model tables.
 */
using Dax.Analyzer.Ast;
using Dax.Analyzer.Parser;
using System.Linq;

namespace Dax.Analyzer;

public class DaxVariable
{
    public string Name { get; internal set; }

    public DaxBaseNode Expression { get; internal set; }

    public virtual DaxResult Result
    {
        get
        {
            if (Expression == null)
            {
                VariableDeclarationNode n = DeclaringNode as VariableDeclarationNode;
                n?.AcceptExpression();
            }
            return Expression.Result;
        }
    }

    public DaxBaseNode DeclaringNode { get; internal set; }

    public int References { get; internal set; }

    public bool HasEffectiveReference { get; private set; }

    internal void FlagEffectiveReference()
    {
        if (HasEffectiveReference)
        {
            return;
        }

        // The flag is set before recursing, so variables that refer to one another in a cycle stop
        // once they reach an already flagged variable.
        HasEffectiveReference = true;
        var refVars = DaxNodeHelper.Bfs(Expression, false).OfType<VariableRefNode>().Select(v => v.Variable);
        foreach (var refVar in refVars)
        {
            if (refVar != null && refVar != this && !refVar.HasEffectiveReference)
            {
                refVar.FlagEffectiveReference();
            }
        }
    }
}

public class VariableScope
{
    public VariableScope(bool hideOuterScopes = false)
    {
        _variables = new System.Collections.Generic.List<DaxVariable>();
        HideOuterScopes = hideOuterScopes;
    }

    internal System.Collections.Generic.List<DaxVariable> _variables;

    public System.Collections.Generic.IReadOnlyList<DaxVariable> Variables => _variables;

    public bool HideOuterScopes { get; }

    public bool AddVariable(Microsoft.AnalysisServices.Tabular.Model model, DaxVariable variable, bool allowTableNamedVaribles,
      out string errorMessage)
    {
        errorMessage = null;
        // A null variable is rejected and no error message is set.
        if (variable == null)
        {
            return false;
        }

        // Parameters of type UdfParamAbstract skip the table-name check. This check runs before
        // the duplicate check, so a name that fails both reports the table clash.
        if (!(variable is UdfParamAbstract) &&
            !allowTableNamedVaribles && model.Tables.ContainsName(variable.Name))
        {
            errorMessage = string.Format(SemanticErrors.VariableTableName, variable.Name);
            return false;
        }

        if (_variables.Any(v => Util.DaxObjectNameComparison.EqualsI(v.Name, variable.Name)))
        {
            errorMessage = string.Format(SemanticErrors.VariableAlreadyDefined, variable.Name);
            return false;
        }

        errorMessage = null;
        _variables.Add(variable);

        return true;
    }
}
