/*
 * Keeps the variables declared in one variable scope, adding each only after checking its name
 * against the model's tables and this scope's existing names, and finds them by name with
 * DaxObjectNameComparison.EqualsI.
 */
using Dax.Analyzer.Util;
using Microsoft.AnalysisServices.Tabular;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dax.Analyzer
{
    public class VariableScopeContext : AbstractContext
    {
        public override ContextType Type => ContextType.VariableScope;
        internal List<DaxVariable> _variables = new List<DaxVariable>();
        public IReadOnlyList<DaxVariable> Variables => _variables;


        public bool TryGetVariable(string name, out DaxVariable variable)
        {
            // Gives null when no name matches, and the bool result follows from that.
            variable = _variables.FirstOrDefault(v => DaxObjectNameComparison.EqualsI(v.Name, name));
            return variable != null;
        }

        public bool AddVariable(Model model, DaxVariable variable, out string errorMessage)
        {

            // The table check runs first, so a name that clashes with both a table and a variable
            // reports the table error.
            if (model.Tables.ContainsName(variable.Name))
            {
                errorMessage = $"{variable.Name} is a table name and cannot be used to define a variable.";
                return false;
            }

            if (_variables.Any(v => DaxObjectNameComparison.EqualsI(v.Name, variable.Name)))
            {
                errorMessage = $"A variable with the name '{variable.Name}' has already been defined in this scope.";
                return false;
            }
            // The variable is added, and errorMessage set to null, only after both checks pass.
            errorMessage = null;
            _variables.Add(variable);
            return true;
        }
    }
}
