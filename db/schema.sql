-- Tables of the KDS settings page (Preferences/settingKDSSpecial.aspx).
CREATE TABLE IF NOT EXISTS productlevel (
    ProductLevelID INT NOT NULL PRIMARY KEY,
    ProductLevelCode VARCHAR(50) NOT NULL DEFAULT '',
    ProductLevelName VARCHAR(255) NOT NULL DEFAULT '',
    Deleted TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS staffroleproductlevel (
    StaffRoleID INT NOT NULL,
    ProductLevelID INT NOT NULL,
    PRIMARY KEY (StaffRoleID, ProductLevelID)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS productgroup (
    ProductGroupID INT NOT NULL PRIMARY KEY,
    ProductLevelID INT NOT NULL,
    ProductGroupName VARCHAR(255) NOT NULL DEFAULT '',
    Deleted TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS productdept (
    ProductDeptID INT NOT NULL PRIMARY KEY,
    ProductGroupID INT NOT NULL,
    ProductDeptName VARCHAR(255) NOT NULL DEFAULT '',
    Deleted TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS products (
    ProductID INT NOT NULL PRIMARY KEY,
    ProductDeptID INT NOT NULL,
    ProductCode VARCHAR(50) NOT NULL DEFAULT '',
    ProductName VARCHAR(255) NOT NULL DEFAULT '',
    Deleted TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS printers (
    PrinterID INT NOT NULL PRIMARY KEY,
    PrinterName VARCHAR(255) NOT NULL DEFAULT '',
    Deleted TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- The page always lists printer -1: the choice of no printer.
INSERT IGNORE INTO printers(PrinterID, PrinterName, Deleted) VALUES(-1, 'No Printer', 0);

-- KDS stations are the computers with ComputerType = 3.
CREATE TABLE IF NOT EXISTS computername (
    ComputerID INT NOT NULL PRIMARY KEY,
    ComputerName VARCHAR(255) NOT NULL DEFAULT '',
    ComputerType INT NOT NULL DEFAULT 0,
    KDSID INT NOT NULL DEFAULT 0,
    Deleted TINYINT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

-- KDSStep 1 to 4 are the steps; 100 is the summary KDS, 99 a product with none.
CREATE TABLE IF NOT EXISTS kds_productsetting (
    ProductID INT NOT NULL,
    ProductLevelID INT NOT NULL,
    KDSStep INT NOT NULL,
    PrinterID INT NOT NULL DEFAULT 0,
    DelayMinute DECIMAL(10,2) NOT NULL DEFAULT 0,
    WarningTime DECIMAL(10,2) NOT NULL DEFAULT 0,
    CriticalTime DECIMAL(10,2) NOT NULL DEFAULT 0,
    KDSID INT NOT NULL DEFAULT 0,
    KDSStepComment VARCHAR(255) NOT NULL DEFAULT '',
    UpdateDate DATETIME NULL,
    InsertDate DATETIME NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS property (
    PropertyName VARCHAR(100) NOT NULL PRIMARY KEY,
    PropertyValue VARCHAR(255) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;
