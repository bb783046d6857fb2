// The bonuses a status is indexed by are the ParamTypes of GameEnums.cs under another name.
global using BattleBonus = SRPG.ParamTypes;
