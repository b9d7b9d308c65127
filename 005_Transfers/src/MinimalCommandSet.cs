/*
 * Provides prepared insert, update and delete SQLite commands for one entity, and sets the
 * transfer parameters and a message prefix in the constructor. Unlike the other command sets
 * shown, it takes no sync target and sets no Tracker. Each command is created from StringTable
 * text on first read, prepared, and cached in the base class field.
 */
namespace Transfers;
using System;
using Android.OS;
using Mono.Data.Sqlite;
using nornedex.General.DataTransfer;
using nornedex.General;
using Object = System.Object;
using Android.Views;
public
class MinimalCommandSet : TransferCommandBase
{ public MinimalCommandSet(EntityTransactionStore store):base(store)
  
  { {TransferParameters=new nornedex.General.DataTransfer.DataTransferParameters(StringTable.ReadString(17869)); }
    {MessagePrefix=store.GetString(2131427333);}}

 public override Mono.Data.Sqlite.SqliteCommand InsertCommand
 {
  get{
    if(InsertCmd==null)
     { 
      // Insert and update declare the same integer, string and date parameters.
      InsertCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(17282));Sqlite2.CommandFactory.AddIntParameter(InsertCmd,StringTable.ReadString(1640));Sqlite2.CommandFactory.AddStringParameter(InsertCmd,StringTable.ReadString(1647));Sqlite2.CommandFactory.AddDateParameter(InsertCmd,StringTable.ReadString(511));InsertCmd.Prepare();}
    return InsertCmd;}}
 public override Mono.Data.Sqlite.SqliteCommand UpdateCommand
 {
  get{
    if(UpdateCmd==null)
     { 
      UpdateCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(17510));Sqlite2.CommandFactory.AddIntParameter(UpdateCmd,StringTable.ReadString(1640));Sqlite2.CommandFactory.AddStringParameter(UpdateCmd,StringTable.ReadString(1647));Sqlite2.CommandFactory.AddDateParameter(UpdateCmd,StringTable.ReadString(511));UpdateCmd.Prepare();}
    return UpdateCmd;}}
 public override Mono.Data.Sqlite.SqliteCommand DeleteCommand
 {
  get{
    if(DeleteCmd==null)
     { 
      // Declares only the integer parameter that leads the insert and update lists.
      DeleteCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(17790));Sqlite2.CommandFactory.AddIntParameter(DeleteCmd,StringTable.ReadString(1640));DeleteCmd.Prepare();}
    return DeleteCmd;}}}
