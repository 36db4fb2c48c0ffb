-- Sample database of the SQL Server stand-in: run by SQLite as it stands when the database
-- file is missing. Tables and views carry the columns the jobs read and write, with SQL Server
-- type names, and a few rows: branch 1, cashier machine POS1, shift (batch) 1.

CREATE TABLE TCompany (bchid int, cmpName nvarchar(200), cmpActComName nvarchar(200), cmpFullAddr nvarchar(500), cmpSSTNo nvarchar(50), cmpLogoPOS varbinary(8000), cmpFooterImg varbinary(8000));
INSERT INTO TCompany VALUES (1, 'Demo Cafe', 'Demo Cafe Sdn Bhd', '1 Jalan Contoh, 50000 Kuala Lumpur', 'W10-1808-32000123', NULL, NULL);

CREATE TABLE TCommon (comid int, bchid int, comInt32 int, comInt64 bigint, comFloat float, comString nvarchar(500));
INSERT INTO TCommon VALUES
 (62, 1, 1, NULL, 1, NULL),            -- bit 1: member points; comFloat: point rate
 (48, 1, NULL, NULL, NULL, 'Thank you, please come again'),
 (63, 1, NULL, NULL, NULL, ''), (64, 1, NULL, NULL, NULL, ''), (65, 1, NULL, NULL, NULL, ''),
 (21, 1, 0, NULL, NULL, NULL),         -- print options
 (3, 1, NULL, NULL, 10, 'Svc Chg'),    -- service charge label
 (19, 1, 9, 11, NULL, NULL),           -- address and company name font sizes
 (2, 1, NULL, NULL, 6, 'SST'),         -- tax label
 (85, 1, 1, NULL, NULL, NULL),         -- tax invoice
 (100, 1, 0, NULL, NULL, NULL),
 (125, 1, 0, NULL, NULL, NULL),        -- third description
 (130, 1, 0, NULL, NULL, NULL),        -- pax
 (135, 1, 0, NULL, NULL, NULL),        -- hide zero lines
 (136, 1, 0, NULL, NULL, NULL),        -- merge same items
 (137, 1, 0, NULL, NULL, NULL),
 (148, 1, 0, NULL, NULL, NULL),        -- take-away marker
 (53, 1, 4096, NULL, NULL, NULL),      -- module type: member points
 (155, 1, 1, NULL, NULL, NULL),        -- SST number on receipts
 (158, 1, 0, NULL, NULL, NULL),        -- queue number type
 (43, 1, 0, NULL, NULL, NULL),         -- order start-up type
 (203, 1, NULL, NULL, NULL, NULL),     -- take-away name (registry default)
 (218, 1, NULL, NULL, NULL, NULL);     -- e-invoice caption (default)
CREATE TABLE TSyncCommon (comid int, bchid int, comInt32 int);
INSERT INTO TSyncCommon VALUES (11, 1, 1);  -- earned points shown on redemption
CREATE TABLE TSSTAcc (sstaccid int, sstaccCode nvarchar(20), sstaccPercent money);
INSERT INTO TSSTAcc VALUES (1, 'S6', 6), (2, 'S10', 10);

CREATE TABLE TPntInfo (piType int, piPCName nvarchar(200), piPrinterName nvarchar(200));
INSERT INTO TPntInfo VALUES (1, 'POS1', 'PDF');

CREATE TABLE TStoItmAcc (stoitmid int, stoitmCode nvarchar(50), stoitmName nvarchar(200));
INSERT INTO TStoItmAcc VALUES (1, 'NL01', 'Nasi Lemak'), (2, 'TT01', 'Teh Tarik'), (3, 'CR01', 'Chicken Rice'), (4, 'LT01', 'Iced Lemon Tea'), (5, 'CK01', 'Cake Slice'), (90, 'DISCOUNT', 'Discount'), (91, 'EXTRA CHARGES', 'Extra Charges');

CREATE TABLE TDocName (docnameid int, docName nvarchar(250), bchid int);
INSERT INTO TDocName VALUES (11, 'alice', 1), (12, 'bob', 1);

CREATE TABLE TCst (cstid int, cstName nvarchar(200), cstTel nvarchar(50), cstCardNum nvarchar(50));
INSERT INTO TCst VALUES (1, 'Cash Customer', '', ''), (2, 'Alice Tan', '012-3456789', 'M0001');
CREATE TABLE TCstPoint (cstpointid int, cstid int, cstpointType int, cstpointPoint int, cstpointCreateDate datetime);
-- Type 1 earned, 2 redeemed, -1 expiring on its date.
INSERT INTO TCstPoint VALUES
 (1, 2, 1, 100, datetime('now', 'localtime', 'start of day', '-40 days')),
 (2, 2, 2, -50, datetime('now', 'localtime', 'start of day', '-10 days')),
 (3, 2, 1, 32, datetime('now', 'localtime', 'start of day', '-2 days')),
 (4, 2, -1, -20, datetime('now', 'localtime', 'start of day', '+10 days')),
 (5, 2, -1, -30, datetime('now', 'localtime', 'start of day', '+10 days')),
 (6, 2, -1, -15, datetime('now', 'localtime', 'start of day', '+20 days')),
 (7, 2, -1, -40, datetime('now', 'localtime', 'start of day', '+45 days'));

CREATE TABLE TPymType (pymtypeid int, pymtypeName nvarchar(100), pymtypeOthersText nvarchar(500), pymtypeSignBill bit, pymtypeExpenses bit);
INSERT INTO TPymType VALUES (1, 'Cash', NULL, 0, 0), (2, 'Visa', NULL, 1, 0), (3, 'Fiuu', NULL, 0, 0), (4, 'TnG eWallet', 'Paid by e-wallet', 0, 0), (5, 'Redeem', NULL, 0, 0);

CREATE TABLE TChrTrn (chrtrndbid int, chrtrnType int, chrtrnBatch int, chrtrnLasttrnhdrid int, MachineName nvarchar(200));
INSERT INTO TChrTrn VALUES (1, 1, 1, 0, 'POS1');   -- shift 1 opened on POS1, not closed yet

CREATE TABLE TOdrHdr (odrhdrid int, odrhdrOrderNo nvarchar(50), odrhdrFinish bit);
INSERT INTO TOdrHdr VALUES (1, 'TA012', 1);
CREATE TABLE TOdrDtl (odrdtlid int, odrhdrid int, odrdtlQty money, odrdtlQtyPaid money);
INSERT INTO TOdrDtl VALUES (1, 1, 2, 2), (2, 1, 1, 1);

CREATE TABLE TTrnHdr (trnhdrid int, bchid int, trnhdrType int, trnhdrRcpPrfx nvarchar(20), trnhdrRcpStr nvarchar(50), MachineName nvarchar(200),
 trnhdrCreateDate datetime, trnhdrCreateUserDocid int, trnhdrBillUserDocid int, cstid int, odrhdrid int, trnhdrDpstRefid int,
 trnhdrVoidDate datetime, trnhdrVoidUserDocid int, trnhdrVoidReasonStr nvarchar(200), trnhdrVoidRcpStr nvarchar(50), trnhdrVoidRefDate datetime,
 trnhdrGrossAmt money, trnhdrTaxFee money, trnhdrServiceFee money, trnhdrRounding money, trnhdrRoundAmt money, trnhdrTotalAmt money,
 trnhdrMinusAmtBeforeTax money, trnhdrDiscountAmtBeforeTax money, trnhdrMinusAmtAfterTax money, trnhdrDiscountAmtAfterTax money,
 trnhdrPymRecvAmt money, trnhdrPymChgAmt money, trnhdrPax int, trnhdrPointPrice money, trnhdrRemarks nvarchar(500),
 trnhdrTblRefNo nvarchar(50), trnhdrRefNo nvarchar(50), trnhdrEodrRefNo nvarchar(50), trnhdrEodrName nvarchar(200), trnhdrEodrEmail nvarchar(200),
 trnhdrEodrPhone nvarchar(50), trnhdrDvAddr nvarchar(500), trnhdrDvMemo nvarchar(500), trnhdrCollectDate datetime,
 compcstName nvarchar(200), compcstAddr1 nvarchar(200), compcstAddr2 nvarchar(200), compcstAddr3 nvarchar(200), compcstAddr4 nvarchar(200),
 compcstAddr5 nvarchar(200), compcstAddr6 nvarchar(200), compcstAddr7 nvarchar(200));
-- Types: 1 sales, 2 voided sales, 3 deposit received, 6 top-up, 7 coupon.
INSERT INTO TTrnHdr (trnhdrid, bchid, trnhdrType, trnhdrRcpPrfx, trnhdrRcpStr, MachineName, trnhdrCreateDate, trnhdrCreateUserDocid, trnhdrBillUserDocid, cstid, odrhdrid, trnhdrDpstRefid, trnhdrVoidDate,
 trnhdrGrossAmt, trnhdrTaxFee, trnhdrServiceFee, trnhdrRounding, trnhdrRoundAmt, trnhdrTotalAmt, trnhdrMinusAmtBeforeTax, trnhdrDiscountAmtBeforeTax, trnhdrMinusAmtAfterTax, trnhdrDiscountAmtAfterTax,
 trnhdrPymRecvAmt, trnhdrPymChgAmt, trnhdrPax, trnhdrPointPrice, trnhdrTblRefNo) VALUES
 (1, 1, 1, 'RCP', 'RCP0001', 'POS1', '2026-12-01 12:05:00', 11, 11, 1, 0, NULL, NULL, 12.50, 0, 0, 0, 12.50, 12.50, 0, 0, 0, 0, 20.00, 7.50, 1, 0, 'T5'),
 (2, 1, 1, 'RCP', 'RCP0002', 'POS1', '2026-12-01 12:30:00', 11, 12, 2, 0, NULL, NULL, 30.00, 2.20, 0, 0, 32.20, 32.20, 0, 0, 0, 0, 32.20, 0, 2, 32, NULL),
 (3, 1, 3, 'DEP', 'DEP0001', 'POS1', '2026-12-01 13:00:00', 12, 12, 1, 1, 4, '2026-12-01 18:00:00', 50.00, 0, 0, 0, 50.00, 50.00, 0, 0, 0, 0, 50.00, 0, 1, 0, NULL),
 (4, 1, 1, 'RCP', 'RCP0003', 'POS1', '2026-12-01 18:00:00', 12, 12, 1, 1, NULL, NULL, 26.00, 0, 0, 0, 26.00, 26.00, 0, 0, 0, 0, 26.00, 0, 3, 0, NULL),
 (5, 1, 6, 'TOP', 'TOP0001', 'POS1', '2026-12-01 18:30:00', 12, 12, 2, 0, NULL, NULL, 30.00, 0, 0, 0, 30.00, 30.00, 0, 0, 0, 0, 30.00, 0, 1, 0, NULL),
 (6, 1, 7, 'CPN', 'CPN0001', 'POS1', '2026-12-01 19:00:00', 12, 12, 1, 0, NULL, NULL, 25.00, 0, 0, 0, 25.00, 25.00, 0, 0, 0, 0, 25.00, 0, 1, 0, NULL);

CREATE TABLE TTrnDtl (trndtlid int, trnhdrid int, trndtlIndex int, odrhdrid int, odrdtlid int, stoitmid int, mnitmid int, trndtlLineType int, trndtlSpCat int,
 trndtlQty money, trndtlRcpName nvarchar(200) NOT NULL DEFAULT '', trndtlDesp1 nvarchar(200) NOT NULL DEFAULT '', trndtlDesp2 nvarchar(200) NOT NULL DEFAULT '', trndtlDesp3 nvarchar(200) NOT NULL DEFAULT '',
 trndtlLineAmt money, trndtlGSTCode nvarchar(20) NOT NULL DEFAULT '', trndtlGSTPercent money DEFAULT 0, trndtlGSTAmt money DEFAULT 0, trndtlGSTLineAmt money DEFAULT 0, trndtlGSTInclusive bit DEFAULT 0,
 trndtlSvcAmt money DEFAULT 0, trndtlTakeAway bit DEFAULT 0, trndtlPropAddAmt money DEFAULT 0, trndtlPropMinusAmt money DEFAULT 0, trndtlPropMinusPercent money DEFAULT 0,
 trndtlPointRedeem money DEFAULT 0, trndtlRfnHdrId int DEFAULT 0);
INSERT INTO TTrnDtl (trndtlid, trnhdrid, trndtlIndex, odrhdrid, odrdtlid, stoitmid, mnitmid, trndtlLineType, trndtlSpCat, trndtlQty, trndtlRcpName, trndtlDesp1, trndtlLineAmt, trndtlGSTCode, trndtlGSTPercent, trndtlGSTAmt, trndtlGSTLineAmt) VALUES
 (1, 1, 1, 0, 0, 1, 1, 1, 0, 2, 'Nasi Lemak', 'Nasi Lemak', 10.00, '', 0, 0, 10.00),
 (2, 1, 2, 0, 0, 2, 2, 1, 0, 1, 'Teh Tarik', 'Teh Tarik', 2.50, '', 0, 0, 2.50),
 (3, 2, 1, 0, 0, 3, 3, 1, 0, 2, 'Chicken Rice', 'Chicken Rice', 16.00, 'S6', 6, 0.96, 16.00),
 (4, 2, 2, 0, 0, 4, 4, 1, 0, 1, 'Iced Lemon Tea', 'Iced Lemon Tea', 4.00, 'S6', 6, 0.24, 4.00),
 (5, 2, 3, 0, 0, 5, 5, 1, 0, 1, 'Cake Slice', 'Cake Slice', 10.00, 'S10', 10, 1.00, 10.00),
 (6, 3, 1, 1, 0, 0, 0, 1, 0, 1, 'Deposit for order TA012', 'Deposit', 50.00, '', 0, 0, 50.00),
 (7, 4, 1, 1, 1, 3, 3, 1, 0, 2, 'Chicken Rice', 'Chicken Rice', 16.00, '', 0, 0, 16.00),
 (8, 4, 2, 1, 2, 5, 5, 1, 0, 1, 'Cake Slice', 'Cake Slice', 10.00, '', 0, 0, 10.00),
 (9, 5, 1, 0, 0, 0, 0, 1, 0, 1, 'Card top-up', 'Card top-up', 30.00, '', 0, 0, 30.00),
 (10, 6, 1, 0, 0, 0, 0, 1, 0, 1, 'Coupon book', 'Coupon book', 25.00, '', 0, 0, 25.00);

CREATE TABLE TTrnPym (trnpymid int, trnhdrid int, pymtypeid int, trnpymType int, trnpymNo nvarchar(500) NOT NULL DEFAULT '', trnpymIssuerName nvarchar(100) NOT NULL DEFAULT '',
 trnpymRefNo nvarchar(100), trnpymInvNo nvarchar(100) NOT NULL DEFAULT '', trnpymAmt money, trnknkoffid int);
-- trnpymType 1 is cash.
INSERT INTO TTrnPym (trnpymid, trnhdrid, pymtypeid, trnpymType, trnpymNo, trnpymIssuerName, trnpymRefNo, trnpymAmt) VALUES
 (1, 1, 1, 1, '', '', NULL, 12.50),
 (2, 2, 2, 2, '', 'Maybank', '4111222233334444', 20.00),
 (3, 2, 5, 5, '50', '', NULL, 5.00),
 (4, 2, 3, 3, '{"tranID":"FI778899","status":"00"}', '', NULL, 7.20),
 (5, 3, 2, 2, '', 'CIMB', '5500111122223333', 50.00),
 (6, 4, 1, 1, '', '', NULL, 11.00),
 (7, 4, 2, 2, '', 'Maybank', '4000555566667777', 15.00),
 (8, 5, 4, 4, 'TNG001', '', NULL, 30.00),
 (9, 6, 2, 2, '', 'Maybank', '4111000011112222', 25.00);

CREATE TABLE TStoAdj (stoadjid int, stoAdjRowVer bigint, stoAdjVoidDate datetime, stoadjVoidUserDocid int, bchid int);
INSERT INTO TStoAdj VALUES (1, 1001, NULL, NULL, 1);
-- stoAdjRowVer changes on every update, as a SQL Server rowversion does.
CREATE TRIGGER TStoAdjRowVer AFTER UPDATE ON TStoAdj FOR EACH ROW WHEN NEW.stoAdjRowVer = OLD.stoAdjRowVer
BEGIN UPDATE TStoAdj SET stoAdjRowVer = (SELECT MAX(stoAdjRowVer) FROM TStoAdj) + 1 WHERE stoadjid = NEW.stoadjid; END;
CREATE TABLE TStoTrans (StoTransid int, StoTransQty money, StoTransCost money, stoitmid int, mnitmid int, stoadjid int, trnhdrid int, trndtlid int,
 StoTransType int, StoTransRemarkDocid int, StoTransCreateDate datetime, ktnid int, StoTransUserDocid int, bchid int);
INSERT INTO TStoTrans VALUES
 (501, 10, 4.50, 3, 3, 1, 0, 0, 1, 0, '2026-11-30 09:00:00', 0, 11, 1),
 (502, -3, 6.00, 5, 5, 1, 0, 0, 1, 0, '2026-11-30 09:00:00', 0, 11, 1),
 (601, -2, 4.50, 3, 3, 0, 4, 7, 2, 0, '2026-12-01 18:00:00', 0, 12, 1);

CREATE VIEW VChrTrn AS SELECT chrtrndbid, chrtrnType, chrtrnBatch, chrtrnLasttrnhdrid, MachineName FROM TChrTrn;

CREATE VIEW VTrnPym AS
SELECT p.trnpymid, p.trnhdrid, h.bchid, h.trnhdrType, p.pymtypeid, p.trnpymType, p.trnknkoffid, t.pymtypeExpenses,
 h.trnhdrCreateDate, h.trnhdrVoidDate, IFNULL(vu.docName, '') AS trnhdrVoidUserName, h.trnhdrRcpPrfx, h.trnhdrRcpStr,
 IFNULL(o.odrhdrOrderNo, '') AS OrderNoDisp, IFNULL(cu.docName, '') AS Creator, t.pymtypeName, p.trnpymNo, p.trnpymIssuerName,
 p.trnpymRefNo, p.trnpymInvNo, h.MachineName, h.trnhdrRoundAmt, p.trnpymAmt, t.pymtypeOthersText, t.pymtypeSignBill
FROM TTrnPym p JOIN TTrnHdr h ON h.trnhdrid = p.trnhdrid JOIN TPymType t ON t.pymtypeid = p.pymtypeid
 LEFT JOIN TOdrHdr o ON o.odrhdrid = h.odrhdrid LEFT JOIN TDocName cu ON cu.docnameid = h.trnhdrCreateUserDocid
 LEFT JOIN TDocName vu ON vu.docnameid = h.trnhdrVoidUserDocid;

CREATE VIEW VTrnFull AS
SELECT h.*, IFNULL(o.odrhdrOrderNo, '') AS OrderNo, IFNULL(cu.docName, '') AS CreatedUserName, IFNULL(bu.docName, '') AS BillUserName,
 IFNULL(vu.docName, '') AS trnhdrVoidUserName, c.cstName, c.cstTel, c.cstCardNum,
 d.trndtlid, d.trndtlIndex, d.odrdtlid, d.stoitmid, d.mnitmid, d.trndtlLineType, d.trndtlSpCat, d.trndtlQty, d.trndtlRcpName, d.trndtlDesp1,
 d.trndtlDesp2, d.trndtlDesp3, d.trndtlLineAmt AS LineTotal, d.trndtlLineAmt, d.trndtlGSTCode, d.trndtlGSTPercent, d.trndtlGSTAmt,
 d.trndtlGSTLineAmt, d.trndtlGSTInclusive, d.trndtlSvcAmt, d.trndtlTakeAway, d.trndtlPropAddAmt, d.trndtlPropMinusAmt,
 d.trndtlPropMinusPercent, d.trndtlPointRedeem, d.trndtlRfnHdrId, IFNULL(rf.trnhdrRcpStr, '') AS RfdHdrRcpStr
FROM TTrnHdr h JOIN TTrnDtl d ON d.trnhdrid = h.trnhdrid LEFT JOIN TCst c ON c.cstid = h.cstid
 LEFT JOIN TOdrHdr o ON o.odrhdrid = h.odrhdrid LEFT JOIN TDocName cu ON cu.docnameid = h.trnhdrCreateUserDocid
 LEFT JOIN TDocName bu ON bu.docnameid = h.trnhdrBillUserDocid LEFT JOIN TDocName vu ON vu.docnameid = h.trnhdrVoidUserDocid
 LEFT JOIN TTrnHdr rf ON rf.trnhdrid = d.trndtlRfnHdrId;
