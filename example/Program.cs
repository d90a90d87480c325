// A short run of the defect-fine policy job, called as the service layer calls the library: it needs
// the database that db/setup.sh makes (or TAT_CONNECTION_STRING).
using System;
using System.Data;
using System.Linq;
using Brisalin.LANLEVO.PRD.Basics.BaseResources.Constant;
using Brisalin.LANLEVO.PRD.Service.DataModels;
using Brisalin.LANLEVO.PRD.Service.TATModuleLogic;
using Brisalin.LANLEVO.PRD.WCF.DataModels;

// The user passed to every service call below.
SUserInfo user = new SUserInfo { AccountID = 1, UserID = 1 };
// AuditStatus 0 adds the policy unapproved; it is approved further down. Its start month is later
// than the settlement month that the tests refuse with -999.
DefectFineEntity policy = new DefectFineEntity
{
    DefectFineName = "示例缺陷扣罚策略", SalaryType = 1, DefectFine = 1, FineType = 1, Coefficient = 1.5m,
    BeginAccountMonth = new DateTime(2027, 1, 1), Remarks = "example", AuditStatus = 0
};
// Print gets null data, so this line shows no row counts. The new id is not taken from this call;
// the policy is looked up again by name next.
Print("AddDefectFine", TATModuleLogicDAL.AddDefectFine(policy, user), null);

// Only the name filter is set. The first row of table 0 supplies the id that every later call
// uses.
ServiceResultEntity list = TATModuleLogic.GetDefectFine(new DefectFineEntity { DefectFineName = policy.DefectFineName }, user);
Print("GetDefectFine", list, list.Data);
DataRow header = list.Data.Tables[0].Rows[0];
policy.DefectFineID = Convert.ToInt32(header["DefectFineID"]);

// Table 1 of the result holds the detail rows. Rows.Add fills columns by position, so the four
// values must follow that table's column order.
DataSet details = (DataSet)TATModuleLogic.GetDefectFineDetailById(policy.DefectFineID).Result;
details.Tables[1].Rows.Add(policy.DefectFineID, 1, 1, 12.5m);
details.Tables[1].Rows.Add(policy.DefectFineID, 1, 2, 8m);
// The whole DataSet is sent back, with the two appended rows marked as added.
Print("EditDefectFineDetail", TATModuleLogicDAL.EditDefectFineDetail(policy.DefectFineID, details, user), null);

// Read again by id to get the current OPTimeStamp, which the approval compares; a mismatch gives
// ConcurrencyError.
list = TATModuleLogic.GetDefectFine(new DefectFineEntity { DefectFineID = policy.DefectFineID }, user);
Print("GetDefectFine", list, list.Data);
policy.OPTimeStamp = Convert.ToDateTime(list.Data.Tables[0].Rows[0]["OPTimeStamp"]);
policy.AuditStatus = Convert.ToInt32(AuditStatus.Approved);
Print("AuditDefectFine", TATModuleLogicDAL.AuditDefectFine(policy, user), null);

ServiceResultEntity saved = TATModuleLogic.GetDefectFineDetailById(policy.DefectFineID);
Print("GetDefectFineDetailById", saved, (DataSet)saved.Result);
// Each saved detail row is printed with the goods name that the read returns beside the ids.
foreach (DataRow row in ((DataSet)saved.Result).Tables[1].Rows)
{
    Console.WriteLine($"    job {row["JobsID"]} goods {row["GoodsID"]} ({row["GoodsName"]}): fine {row["FineAmount"]}");
}

// Prints one line per call: status, message, the row count of each table joined by '/' (tables of
// 1 and 2 rows give "rows 1/2"), and any exception message. TrimEnd drops the trailing space when
// there is no exception.
static void Print(string call, ServiceResultEntity result, DataSet data)
{
    string rows = data == null ? "" : "rows " + string.Join("/", data.Tables.Cast<DataTable>().Select(t => t.Rows.Count));
    Console.WriteLine($"{call}: {result.Status} {result.Message}{rows} {result.Exception?.Message}".TrimEnd());
}
