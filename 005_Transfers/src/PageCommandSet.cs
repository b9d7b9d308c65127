/*
 * Supplies prepared insert, update and delete SQLite commands for one entity to
 * TransferCommandBase, and sets the transfer parameters, message prefix and the Tracker from the
 * given sync target. Each command is created on first read from StringTable text, given its
 * parameters through Sqlite2.CommandFactory, prepared and cached in the base field.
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
class PageCommandSet : TransferCommandBase
{ public PageCommandSet(EntityTransactionStore store, ISyncTarget target):base(store)
  
  { {TransferParameters=new nornedex.General.DataTransfer.DataTransferParameters(StringTable.ReadString(14184)); }
    {MessagePrefix=store.GetString(2131427379);}
    {Tracker=target;}}

 public override Mono.Data.Sqlite.SqliteCommand InsertCommand
 {
  get{
    if(InsertCmd==null)
     { 
      // Unlike the other command sets, the leading parameter here is a long, not an int. An int
      // and a string follow it, and the update command repeats the same layout.
      InsertCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(13209));Sqlite2.CommandFactory.AddLongParameter(InsertCmd,StringTable.ReadString(4392));Sqlite2.CommandFactory.AddIntParameter(InsertCmd,StringTable.ReadString(4466));Sqlite2.CommandFactory.AddStringParameter(InsertCmd,StringTable.ReadString(12112));InsertCmd.Prepare();}
    return InsertCmd;}}
 public override Mono.Data.Sqlite.SqliteCommand UpdateCommand
 {
  get{
    if(UpdateCmd==null)
     { 
      UpdateCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(13545));Sqlite2.CommandFactory.AddLongParameter(UpdateCmd,StringTable.ReadString(4392));Sqlite2.CommandFactory.AddIntParameter(UpdateCmd,StringTable.ReadString(4466));Sqlite2.CommandFactory.AddStringParameter(UpdateCmd,StringTable.ReadString(12112));UpdateCmd.Prepare();}
    return UpdateCmd;}}
 public override Mono.Data.Sqlite.SqliteCommand DeleteCommand
 {
  get{
    if(DeleteCmd==null)
     { 
      // Delete binds only the long parameter that leads insert and update.
      DeleteCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(14067));Sqlite2.CommandFactory.AddLongParameter(DeleteCmd,StringTable.ReadString(4392));DeleteCmd.Prepare();}
    return DeleteCmd;}}}
