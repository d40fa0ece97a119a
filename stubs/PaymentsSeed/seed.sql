-- Seed data for a run of the payments app: stands in for what the PMS extract puts in the app's
-- tables (practices, providers, adjustment and payment types, PMS users, guarantors, patients with
-- today's appointments, matching the PMS stand-in's data) and the configuration values that point
-- the app at this machine's stand-ins. Load it with:
--   sqlite3 DraraRio/bin/Debug/net48/QuametecPayments.db < stubs/PaymentsSeed/seed.sql
-- The tables are the ones configurationData.CheckAppTables creates.
create table if not exists Configuration(Key text primary key, Value text);
create table if not exists RefundDetails(TransID text, RefundValue real);
create table if not exists Practice(PracticeID text primary key, PracticeName text, Address1 text, Address2 text, City text, State text, Zip text, IsSelected integer default 1);
create table if not exists Provider(ProviderID text primary key, ProviderName text);
create table if not exists AdjustmentType(AdjustmentTypeID text primary key, AdjustmentTypeName text);
create table if not exists PaymentType(PaymentTypeID text primary key, PaymentTypeDescription text);
create table if not exists PMSUser(PMSUserID text primary key, PMSUserName text);
create table if not exists Guarantor(GuarID text primary key, FirstName text, LastName text, Email text, Phone text);
create table if not exists Patient(PatID text primary key, GuarID text, PracticeID text, ProviderID text, FirstName text, LastName text, BirthDate text, Zip text);
create table if not exists Appointment(ApptID integer primary key, PatID text, ProviderID text, ApptStartTime text, ApptLength integer);

-- The vendor stand-in's accounts (stubs/VendorServer/vendordata.json) and the writeback utility,
-- whose relative path is taken from the program's folder.
insert or replace into Configuration(Key, Value) values
    ('VendorBaseUrl', 'http://127.0.0.1:8085'),
    ('WritebackUtilityPath', '../../../../writeback/CommandLineRunner/bin/Debug/net48/CommandLineRunner.exe'),
    ('QuametecControllerID', '100200'),
    ('QuametecControllerPW', 'ctrlpass-100200'),
    ('SphereAccount', '100201'),
    ('SphereAggregatorID', '700001'),
    ('CustID', '40001'),
    ('MasterCustomerID', '5550001'),
    ('SecreteKey', 'sec-5550001'),
    ('UserFName', 'Front'),
    ('UserLName', 'Desk'),
    ('UserPhone', '555-0199'),
    ('isMultiPracticeMode', '1'),
    ('isQAMode', '0');

insert or replace into Practice(PracticeID, PracticeName, Address1, Address2, City, State, Zip, IsSelected) values
    ('1', 'Riverside Dental', '100 Main Street', 'Suite 1', 'Springfield', 'IL', '62701', 1),
    ('2', 'Hillside Dental', '200 Oak Avenue', '', 'Springfield', 'IL', '62704', 1);

insert or replace into Provider(ProviderID, ProviderName) values
    ('DR1', 'Anna Berg DDS'),
    ('DR2', 'Ben Cole DDS'),
    ('HYG1', 'Carla Diaz RDH');

insert or replace into AdjustmentType(AdjustmentTypeID, AdjustmentTypeName) values
    ('10', 'Card Refund'),
    ('11', 'ACH Refund');

insert or replace into PaymentType(PaymentTypeID, PaymentTypeDescription) values
    ('1', 'Credit Card'),
    ('2', 'ACH'),
    ('3', 'Mobile Payment');

insert or replace into PMSUser(PMSUserID, PMSUserName) values
    ('DR1', 'Anna Berg'),
    ('HYG1', 'Carla Diaz');

insert or replace into Guarantor(GuarID, FirstName, LastName, Email, Phone) values
    ('P100', 'Mary', 'Smith', 'mary.smith@patients.test', '555-0100'),
    ('P200', 'Lisa', 'Jones', 'lisa.jones@patients.test', '555-0200'),
    ('P300', 'Omar', 'Haddad', 'omar.haddad@patients.test', '555-0300');

-- P101 is a minor (invited through guarantor P100), and P300 has no birth date.
insert or replace into Patient(PatID, GuarID, PracticeID, ProviderID, FirstName, LastName, BirthDate, Zip) values
    ('P100', 'P100', '1', 'DR1', 'Mary', 'Smith', '1980-04-12', '62701'),
    ('P101', 'P100', '1', 'DR1', 'Tom', 'Smith', '2015-06-01', '62701'),
    ('P200', 'P200', '1', 'HYG1', 'Lisa', 'Jones', '1975-09-30', '62702'),
    ('P300', 'P300', '2', 'DR2', 'Omar', 'Haddad', '', '62704');

-- Today's appointments, dated on the day the seed is loaded.
insert or replace into Appointment(ApptID, PatID, ProviderID, ApptStartTime, ApptLength) values
    (1, 'P100', 'DR1', date('now', 'localtime') || ' 09:00:00', 30),
    (2, 'P101', 'DR1', date('now', 'localtime') || ' 10:00:00', 45),
    (3, 'P200', 'HYG1', date('now', 'localtime') || ' 13:30:00', 60),
    (4, 'P300', 'DR2', date('now', 'localtime') || ' 15:00:00', 30);
