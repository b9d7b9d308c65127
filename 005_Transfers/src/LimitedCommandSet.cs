/*
 * Supplies one entity's prepared SQLite insert, update and delete commands to TransferCommandBase,
 * and sets the transfer parameters, message prefix and Tracker in the constructor. Each command
 * property builds its command on first read from StringTable text, declares typed parameters
 * through Sqlite2.CommandFactory, prepares it and caches it in the base field, so later reads get
 * the same object. The constructor's source value feeds one fixed parameter of insert and update.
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
class LimitedCommandSet : TransferCommandBase
{ public LimitedCommandSet(EntityTransactionStore store, ISyncTarget target):this(store,target,-1){}
  /// <summary>
  /// Stays -1 unless a source is passed. Only values above zero are later bound, so a source of 0
  /// or below ends up bound as null, just like the default.
  /// </summary>
  private int documentSource=-1;
  
  
  /// <summary>
  /// The two-argument constructor arrives here with -1, so -1 means no source, and any other value
  /// is stored as given.
  /// </summary>
  public LimitedCommandSet(EntityTransactionStore store, ISyncTarget target, int source):base(store)
  
  { {TransferParameters=new nornedex.General.DataTransfer.DataTransferParameters(StringTable.ReadString(16501)); }
    {MessagePrefix=store.GetString(2131427381);}
    {Tracker=target;}if(source!=-1){documentSource=source;}}

 public override Mono.Data.Sqlite.SqliteCommand InsertCommand
 {
  get{
    // Built once: documentSource is bound into the command at this point and is not rebound on
    // later reads.
    if(InsertCmd==null)
     { 
      // Declares twelve typed parameters, then the source parameter. With documentSource 7 that
      // parameter is bound to 7 here; with -1 or 0 it is bound as null.
      InsertCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(14225));Sqlite2.CommandFactory.AddIntParameter(InsertCmd,StringTable.ReadString(1640));Sqlite2.CommandFactory.AddIntParameter(InsertCmd,StringTable.ReadString(365));Sqlite2.CommandFactory.AddIntParameter(InsertCmd,StringTable.ReadString(228));Sqlite2.CommandFactory.AddIntParameter(InsertCmd,StringTable.ReadString(4422));Sqlite2.CommandFactory.AddBoolParameter(InsertCmd,StringTable.ReadString(184));Sqlite2.CommandFactory.AddDateParameter(InsertCmd,StringTable.ReadString(511));Sqlite2.CommandFactory.AddStringParameter(InsertCmd,StringTable.ReadString(52));Sqlite2.CommandFactory.AddStringParameter(InsertCmd,StringTable.ReadString(14927));Sqlite2.CommandFactory.AddDateParameter(InsertCmd,StringTable.ReadString(14950));Sqlite2.CommandFactory.AddIntParameter(InsertCmd,StringTable.ReadString(14971));Sqlite2.CommandFactory.AddIntParameter(InsertCmd,StringTable.ReadString(4407));Sqlite2.CommandFactory.AddStringParameter(InsertCmd,StringTable.ReadString(18));if(documentSource>0){Sqlite2.CommandFactory.AddParameterWithValue(InsertCmd,StringTable.ReadString(712),documentSource);}else
     {Sqlite2.CommandFactory.AddNullParameter(InsertCmd,StringTable.ReadString(712));}InsertCmd.Prepare();}
    return InsertCmd;}}
 public override Mono.Data.Sqlite.SqliteCommand UpdateCommand
 {
  get{
    if(UpdateCmd==null)
     { 
      // Uses the same thirteen parameter names and types as the insert, but lists one integer
      // parameter later, after the second date parameter. The source parameter follows the same
      // above-zero-or-null rule.
      UpdateCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(14988));Sqlite2.CommandFactory.AddIntParameter(UpdateCmd,StringTable.ReadString(1640));Sqlite2.CommandFactory.AddIntParameter(UpdateCmd,StringTable.ReadString(365));Sqlite2.CommandFactory.AddIntParameter(UpdateCmd,StringTable.ReadString(228));Sqlite2.CommandFactory.AddBoolParameter(UpdateCmd,StringTable.ReadString(184));Sqlite2.CommandFactory.AddDateParameter(UpdateCmd,StringTable.ReadString(511));Sqlite2.CommandFactory.AddStringParameter(UpdateCmd,StringTable.ReadString(52));Sqlite2.CommandFactory.AddStringParameter(UpdateCmd,StringTable.ReadString(14927));Sqlite2.CommandFactory.AddDateParameter(UpdateCmd,StringTable.ReadString(14950));Sqlite2.CommandFactory.AddIntParameter(UpdateCmd,StringTable.ReadString(4422));Sqlite2.CommandFactory.AddIntParameter(UpdateCmd,StringTable.ReadString(14971));Sqlite2.CommandFactory.AddIntParameter(UpdateCmd,StringTable.ReadString(4407));Sqlite2.CommandFactory.AddStringParameter(UpdateCmd,StringTable.ReadString(18));if(documentSource>0){Sqlite2.CommandFactory.AddParameterWithValue(UpdateCmd,StringTable.ReadString(712),documentSource);}else
     {Sqlite2.CommandFactory.AddNullParameter(UpdateCmd,StringTable.ReadString(712));}UpdateCmd.Prepare();}
    return UpdateCmd;}}
 public override Mono.Data.Sqlite.SqliteCommand DeleteCommand
 {
  get{
    if(DeleteCmd==null)
     { 
      // Takes only the integer parameter that also heads the insert and update lists.
      DeleteCmd=Sqlite2.CommandFactory.CreateCommand(StringTable.ReadString(16420));Sqlite2.CommandFactory.AddIntParameter(DeleteCmd,StringTable.ReadString(1640));DeleteCmd.Prepare();}
    return DeleteCmd;}}}
