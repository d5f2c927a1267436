// Lets the code name NextStep.Definitions as Definitions.X from inside TelnoNo.DataModel.
global using Definitions = NextStep.Definitions;
