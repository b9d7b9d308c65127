/*
 * Provides prepared insert, update and delete SQLite commands for one entity, sets the transfer
 * parameters and message prefix, and records the sync target as Tracker. On first read each
 * command property creates its command from StringTable text, adds typed parameters, prepares it
 * and stores it in the base field, and later reads reuse it.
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
class SimpleCommandSet : TransferCommandBase
{ public SimpleCommandSet(EntityTransactionStore store, ISyncTarget target):base(store)
  
  { {TransferParameters=new nornedex.General.DataTransfer.DataTransferParameters(StringTable.ReadString(17241)); }
    {MessagePrefix=store.GetString(2131427380);}
    {Tracker=target;}}

 public override Mono.Data.Sqlite.SqliteCommand InsertCommand
 {
  get{
    if(InsertCmd==null)
     { 
      // Same integer, string and date parameter layout as MinimalCommandSet, under different
      // command text. The update command repeats it exactly.
      InsertCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(16522));Sqlite2.CommandFactory.AddIntParameter(InsertCmd,StringTable.ReadString(1640));Sqlite2.CommandFactory.AddStringParameter(InsertCmd,StringTable.ReadString(1647));Sqlite2.CommandFactory.AddDateParameter(InsertCmd,StringTable.ReadString(511));InsertCmd.Prepare();}
    return InsertCmd;}}
 public override Mono.Data.Sqlite.SqliteCommand UpdateCommand
 {
  get{
    if(UpdateCmd==null)
     { 
      UpdateCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(16772));Sqlite2.CommandFactory.AddIntParameter(UpdateCmd,StringTable.ReadString(1640));Sqlite2.CommandFactory.AddStringParameter(UpdateCmd,StringTable.ReadString(1647));Sqlite2.CommandFactory.AddDateParameter(UpdateCmd,StringTable.ReadString(511));UpdateCmd.Prepare();}
    return UpdateCmd;}}
 public override Mono.Data.Sqlite.SqliteCommand DeleteCommand
 {
  get{
    if(DeleteCmd==null)
     { 
      // Delete needs only the leading integer parameter.
      DeleteCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(17140));Sqlite2.CommandFactory.AddIntParameter(DeleteCmd,StringTable.ReadString(1640));DeleteCmd.Prepare();}
    return DeleteCmd;}}}
