-- Host stand-in data: the results database that the host's runs would have written, as the four
-- result readers of the tool query it. One solution, one plant (and a depot), two periods, and
-- solution rows for cases 1 to 12: the case list's numbers and the IDs of a first execution.
CREATE TABLE PrSolutionID (SolutionID INTEGER);
CREATE TABLE PrModel (SolutionID INTEGER, ModelID INTEGER, ModelName TEXT);
CREATE TABLE PrDepot (SolutionID INTEGER, DepotID INTEGER, Description TEXT);
CREATE TABLE PrPeriod (SolutionID INTEGER, CaseID INTEGER, PeriodID INTEGER, Tag TEXT);
CREATE TABLE PrStream (SolutionID INTEGER, CaseID INTEGER, StreamID INTEGER, Tag TEXT);
CREATE TABLE PrPurchase (SolutionID INTEGER, CaseID INTEGER, StreamID INTEGER, PeriodID INTEGER, NodeID INTEGER, Activity DOUBLE, MarginalValue DOUBLE);
CREATE TABLE PrSale (SolutionID INTEGER, CaseID INTEGER, StreamID INTEGER, PeriodID INTEGER, NodeID INTEGER, Activity DOUBLE, MarginalValue DOUBLE);
CREATE TABLE PrCapacity (SolutionID INTEGER, CaseID INTEGER, ModelID INTEGER, CapacityID INTEGER, Tag TEXT);
CREATE TABLE PrCapacityLimit (SolutionID INTEGER, CaseID INTEGER, ModelID INTEGER, PeriodID INTEGER, CapacityID INTEGER, Activity DOUBLE, MarginalValue DOUBLE);
CREATE TABLE PrProcessCapacity (SolutionID INTEGER, CaseID INTEGER, ModelID INTEGER, ProcessCapacityID INTEGER, Tag TEXT, Description TEXT);
CREATE TABLE PrProcessCapacityLimit (SolutionID INTEGER, CaseID INTEGER, ModelID INTEGER, PeriodID INTEGER, ProcessCapacityID INTEGER, Activity DOUBLE, MarginalValue DOUBLE, MinValue DOUBLE, MaxValue DOUBLE);

-- The sample's streams, capacities and process limits with a base activity and marginal value.
CREATE TABLE SampleStream (StreamID INTEGER, Tag TEXT, Purchased INTEGER, Activity DOUBLE, MarginalValue DOUBLE);
INSERT INTO SampleStream VALUES (1, 'ANS', 1, 42, 0), (2, 'ARL', 1, 55, 0), (3, 'BRT', 1, 28, -1.4), (4, 'MAY', 1, 12, 0.8), (5, 'NC4', 1, 3.5, 0),
  (6, 'LPG', 0, 6.2, 0), (7, 'URG', 0, 51, 0), (8, 'UPR', 0, 18, 2.1), (9, 'JET', 0, 24, 0), (10, 'DSL', 0, 38, 0), (11, 'FO6', 0, 9.5, -0.6);
CREATE TABLE SampleCapacity (CapacityID INTEGER, Tag TEXT, Activity DOUBLE, MarginalValue DOUBLE);
INSERT INTO SampleCapacity VALUES (1, 'CD1', 137, 0), (2, 'FCC', 45, 3.2), (3, 'REF', 26.5, 0);
CREATE TABLE SampleProcessLimit (ProcessCapacityID INTEGER, Tag TEXT, Description TEXT, Activity DOUBLE, MarginalValue DOUBLE, MinValue DOUBLE, MaxValue DOUBLE);
INSERT INTO SampleProcessLimit VALUES (1, 'FCCCNV', 'FCC Conversion', 80, 0.45, 60, 80), (2, 'RFMSEV', 'Reformer Severity', 98, -0.2, 90, 102);
CREATE TABLE SampleCase (CaseID INTEGER);
WITH RECURSIVE n(c) AS (SELECT 1 UNION ALL SELECT c + 1 FROM n WHERE c < 12) INSERT INTO SampleCase SELECT c FROM n;
CREATE TABLE SamplePeriod (PeriodID INTEGER, Tag TEXT);
INSERT INTO SamplePeriod VALUES (1, '1'), (2, '2');

INSERT INTO PrSolutionID VALUES (1);
INSERT INTO PrModel VALUES (1, 1, 'GULF');
INSERT INTO PrDepot VALUES (1, 2, 'TERMINAL');
INSERT INTO PrPeriod SELECT 1, CaseID, PeriodID, Tag FROM SampleCase, SamplePeriod;
INSERT INTO PrStream SELECT 1, CaseID, StreamID, Tag FROM SampleCase, SampleStream;
-- Activities move with the case number and the period, so every case has a solution of its own.
INSERT INTO PrPurchase SELECT 1, CaseID, StreamID, PeriodID, 1, round(Activity * (1 + 0.05 * (CaseID - 1)) - PeriodID + 1, 2), MarginalValue
  FROM SampleCase, SampleStream, SamplePeriod WHERE Purchased = 1;
INSERT INTO PrSale SELECT 1, CaseID, StreamID, PeriodID, 1, round(Activity * (1 + 0.05 * (CaseID - 1)) - PeriodID + 1, 2), MarginalValue
  FROM SampleCase, SampleStream, SamplePeriod WHERE Purchased = 0;
INSERT INTO PrCapacity SELECT 1, CaseID, 1, CapacityID, Tag FROM SampleCase, SampleCapacity;
INSERT INTO PrCapacityLimit SELECT 1, CaseID, 1, PeriodID, CapacityID, round(Activity * (1 + 0.02 * (CaseID - 1)) - PeriodID + 1, 2), MarginalValue
  FROM SampleCase, SampleCapacity, SamplePeriod;
INSERT INTO PrProcessCapacity SELECT 1, CaseID, 1, ProcessCapacityID, Tag, Description FROM SampleCase, SampleProcessLimit;
INSERT INTO PrProcessCapacityLimit SELECT 1, CaseID, 1, PeriodID, ProcessCapacityID, Activity - PeriodID + 1, MarginalValue * CaseID, MinValue, MaxValue
  FROM SampleCase, SampleProcessLimit, SamplePeriod;
